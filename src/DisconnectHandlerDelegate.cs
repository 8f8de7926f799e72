/// <summary>
/// Callbacks a disconnect watcher uses for the countdown, reconnect and forfeit.
/// </summary>
public interface DisconnectHandlerDelegate
{
	bool isGameRunning();
	void OnDisconnect();
	void UpdateWaitingTime(float timeRemaining);
	void StopShowingWaitingTime();
	void OnReconnect(bool currentPlayerWasWaiting);
	void OnGameShouldFinishBecauseOfDisconnect(bool currentPlayerForfeited, string msg);
}
