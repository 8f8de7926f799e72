/*
 * match must be set before any button handler runs, because OnRematch, OnExit and OnPresetMessage
 * call it directly; CMatchController sets it in InitGame. The label arrays are indexed by player
 * tag, and index 1 is treated as the opponent in chat and rematch text. ShowSweepers clears
 * sweptStone and SweepersFollowStone sets it. onStartServer and onStopServer must be assigned
 * before their buttons are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RematchStatus = CMultiplayerMatchController.RematchStatus;

/// <summary>
/// The match screen: names, scores, stones left, centre texts, sweepers, rematch panel and
/// messages; its buttons call back into the match controller.
/// </summary>
public class MatchUI : MonoBehaviour {
	public CMatchController match;
	public CameraBehaviour camBeh;
	public ArrowController directionArrow;
	public ArrowController spinArrow;
	public AreaMarkerController marker;
	public Transform broomMarker;
	public SpinSlider spinSlider;
	public ZoomInButton zoomInButton;
	public HandPointer handPointer;
	public TextBubble textBubble;
	public MultiplayerGameDone gameDone;
	public DisconnectMessageController disconnect;
	public GameObject waitingForOpponentToStartMessage;
	public GameObject rematchPanel;
	public GameObject rematchButton;
	public GameObject presetMessages;
	public UILabel centerText;
	public UILabel rematchLabel;
	public UILabel timerLabel;
	public UILabel[] names;
	public UILabel[] scores;
	public UILabel[] sets;
	public UILabel[] stones;
	public List<CurlingCharacter> sweepers = new List<CurlingCharacter>();
	public float textTime = 1.5f;
	public float messageTime = 2f;
	public bool isInTutorial;
	public Action onStartServer;
	public Action onStopServer;

	CStone sweptStone;

	void Start() {
		names[0].text = CMatchParameters.InitParameters.player1Name;
		names[1].text = CMatchParameters.InitParameters.player2Name;
	}

	public void showText(string text, Action onDone) {
		centerText.text = text;
		centerText.gameObject.SetActive(true);
		// After textTime the text is hidden and onDone runs, so onDone must not be null.
		this.WaitAndExecute(textTime, () => {
			centerText.gameObject.SetActive(false);
			onDone();
		});
	}

	public void ResetBalls(int count) {
		foreach (UILabel label in stones)
			label.text = count.ToString();
	}

	public void SetBallsCount(int playerTag, int count) {
		stones[playerTag].text = count.ToString();
	}

	public void SetActivePlayer(int playerTag) {
		for (int i = 0; i < names.Length; i++)
			names[i].alpha = i == playerTag ? 1f : 0.5f;
	}

	public void SetScores(int playerTag, int points, int pointsInGame) {
		// Shows in-game points after a plus: 3 points with 2 in game reads "3 +2"; with none in
		// game it reads "3".
		scores[playerTag].text = pointsInGame > 0 ? points + " +" + pointsInGame : points.ToString();
	}

	public void SetScoresFinal(int playerTag, CurlingGameType.Score score) {
		scores[playerTag].text = score.points.ToString();
		sets[playerTag].text = score.setsPoints.ToString();
	}

	public void ShowSweepers(int playerTag) {
		sweptStone = null;
		foreach (CurlingCharacter sweeper in sweepers) {
			sweeper.Show(playerTag);
			sweeper.ResetToInitialPosition();
		}
	}

	public void SweepersFollowStone(CStone stone) {
		sweptStone = stone;
		foreach (CurlingCharacter sweeper in sweepers)
			sweeper.FollowStone(stone);
	}

	public void SweepersSetSweep(bool sweep) {
		foreach (CurlingCharacter sweeper in sweepers)
			sweeper.SetSweeping(sweep);
	}

	public bool AreSweepersFollowing() {
		// True only while a stone is set and at least one active sweeper has not stopped following
		// it.
		return sweptStone != null && sweepers.Exists(s => s.gameObject.activeSelf && !s.stoppedFollowing);
	}

	public void UpdateRematchButton(RematchStatus status) {
		// The button hides only on decline; other statuses keep it and change the text.
		rematchButton.SetActive(status != RematchStatus.Declined);
		rematchLabel.text = status == RematchStatus.Accepted ? "Opponent wants a rematch!" : status == RematchStatus.Declined ? "Opponent declined the rematch" : "Rematch?";
	}

	public void DisableRematchButtons() {
		rematchButton.SetActive(false);
		presetMessages.SetActive(false);
		rematchLabel.text = "Opponent left the match";
	}

	public void DisableRematchOnly() {
		rematchButton.SetActive(false);
		rematchLabel.text = "Not enough coins for a rematch";
	}

	public void RematchSent() {
		rematchButton.SetActive(false);
		rematchLabel.text = "Rematch sent, waiting for the opponent";
	}

	public void MessageToOpponent(string message) {
		textBubble.Show("You: " + message, messageTime);
	}

	public void MessageFromOpponent(string message) {
		// Opponent messages use the name shown at index 1.
		textBubble.Show(names[1].text + ": " + message, messageTime);
	}

	public void RematchMessageToOpponent(string message) {
		rematchLabel.text = "You: " + message;
	}

	public void RematchMessageFromOpponent(string message) {
		rematchLabel.text = names[1].text + ": " + message;
	}

	public void SetTimer(float time, float maxTime, int playerTag) {
		// Rounds remaining seconds up; for example, 4.2 shows "Name: 5s".
		timerLabel.text = names[playerTag].text + ": " + Mathf.CeilToInt(time) + "s";
	}

	public void UpdateDisconnect(float timeRemaining) {
		// Activates the panel on every update, so the countdown appears from the first tick.
		disconnect.gameObject.SetActive(true);
		disconnect.UpdateTimer(timeRemaining);
	}

	public void DeactivateDisconnect() {
		disconnect.gameObject.SetActive(false);
	}

	public void OnRematch() {
		// The rematch counts as successful unless the opponent declined. The base controller never
		// reports a decline, so locally the match reloads.
		match.onRematch(!match.HasOpponentDeclinedRematch());
	}

	public void OnExit() {
		// After a multiplayer disconnect, exit goes through LoadNextScene; otherwise it goes
		// through PlayerWantsToExit. In the base controller these load Main with true and false.
		if (match.IsMultiplayerDisconnect())
			match.LoadNextScene();
		else
			match.PlayerWantsToExit();
	}

	public void OnPresetMessage(string message) {
		match.SendPresetMessage(message);
	}

	public void OnStopServer() {
		onStopServer();
	}

	public void OnStartServer() {
		onStartServer();
	}
}
