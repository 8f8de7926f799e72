using UnityEngine;

/// <summary>
/// Watches the online connection during a match. When this side or the opponent is gone it
/// counts down waitTime, ends the match if no one comes back, and reports a reconnect.
/// </summary>
public class DisconnectHandler : MonoBehaviour
{
	public const float waitTime = 30f;

	public bool isConnectionOk = true, hasExitedInThisChain, hasOpponentExitedInThisChain;

	DisconnectHandlerDelegate handlerDelegate;
	string roomName;
	bool waiting;
	float timeLeft;

	public void Init(DisconnectHandlerDelegate handlerDelegate, string roomName) {
		this.handlerDelegate = handlerDelegate;
		this.roomName = roomName;
	}

	public void StopServer() {
		GGNetwork.instance.StopServer();
	}

	public void ReconnectToServer() {
		GGNetwork.instance.JoinRoom(roomName);
	}

	void Update() {
		if(!handlerDelegate.isGameRunning()) return;
		GGNetwork net = GGNetwork.instance;
		if(net.isConnected && net.ConnectedPlayers() > 0) {
			if(isConnectionOk) return;
			isConnectionOk = true;
			handlerDelegate.StopShowingWaitingTime();
			handlerDelegate.OnReconnect(waiting);
			hasExitedInThisChain = hasOpponentExitedInThisChain = false;
			return;
		}
		waiting = net.isConnected;
		if(waiting) hasOpponentExitedInThisChain = true;
		else hasExitedInThisChain = true;
		if(isConnectionOk) {
			Debug.Log(waiting ? "Opponent left the room" : "Connection lost");
			isConnectionOk = false;
			timeLeft = waitTime;
			handlerDelegate.OnDisconnect();
			return;
		}
		timeLeft -= Time.unscaledDeltaTime;
		handlerDelegate.UpdateWaitingTime(timeLeft);
		if(timeLeft <= 0) handlerDelegate.OnGameShouldFinishBecauseOfDisconnect(!waiting, waiting ? "Opponent left! You win the match!" : "Disconnected! You forfeit the match!");
	}
}
