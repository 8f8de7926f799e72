// Stand-in for the game's leaderboard server: logs each update it is sent; there is no server to answer.
using System;
using UnityEngine;

public class GGServerRequestsBackend : BehaviourSingletonInit<GGServerRequestsBackend>
{
	public class UpdateRequest
	{
		public int level, score;
		public string name, country;

		public UpdateRequest(int level, string name, string country) {
			this.level = level;
			this.name = name;
			this.country = country;
		}

		public void SetScore(int score) {
			this.score = score;
		}
	}

	public void UpdateUser(UpdateRequest request, Action<bool> onComplete) {
		Debug.Log("[leaderboard server] update user " + request.name + ", level " + request.level + ", country " + request.country + ", score " + request.score);
	}
}
