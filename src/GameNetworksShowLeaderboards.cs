/*
 * Click handler that logs and opens the game network's leaderboard.
 */
using UnityEngine;

public class GameNetworksShowLeaderboards : MonoBehaviour
{
	public void OnClick()
	{
		Debug.Log("Show Leaderboard");
		GameNetwork.instance.showLeaderboard();
	}
}
