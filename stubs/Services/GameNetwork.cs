// Stand-in for the platform leaderboards (Game Center / Google Play Games): logs what it is asked.
using UnityEngine;

public class GameNetwork : BehaviourSingletonInit<GameNetwork> {
	public void showLeaderboard() {
		Debug.Log("GameNetwork: showLeaderboard");
	}

	public void reportScore(int score) {
		Debug.Log("GameNetwork: reportScore " + score);
	}
}
