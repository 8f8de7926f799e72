// Stand-in for the analytics service: logs each report it is given.
using UnityEngine;

public class Analytics
{
	public static readonly Analytics instance = new Analytics();

	public void PlayerReachedNewLevel() {
		Debug.Log("[analytics] player reached a new level");
	}

	public void ReportMultiplayerMatchEnd(string room) {
		Debug.Log("[analytics] multiplayer match end, room " + room);
	}

	public void ReportMultiplayerDuration(string room, float duration) {
		Debug.Log("[analytics] multiplayer duration, room " + room + ": " + duration.ToString("0.0") + " s");
	}

	public void ReportMultiplayerRematch(string room, bool started) {
		Debug.Log("[analytics] multiplayer rematch, room " + room + ", started " + started);
	}
}
