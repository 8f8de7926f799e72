/*
 * Init runs InitGame, which wires the starter, UI and game type and creates the players, then
 * calls BeginPlay. StartRound destroys the last round's stones. StartThrow saves each stone's
 * state and opens the active player's throw. Update polls until every in-game stone is still, then
 * hands the thrown stone to the game type. The Send methods and rematch hooks are empty here, left
 * for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a match against the AI or pass-and-play, and is the base of the online match: creates
/// the players, starts each throw, reports to the game type when all stones are still, and shows
/// the result and rematch.
/// </summary>
public class CMatchController : MonoBehaviour {
	public List<CPlayerBase> players = new List<CPlayerBase>();
	/// <summary>
	/// Holds the stones passed to OnStoneCreated; StartRound destroys and clears them.
	/// </summary>
	public List<CStone> thrown = new List<CStone>();
	public MatchUI ui;
	public CurlingGameType gameType;
	public GameObject stonePrefab;
	/// <summary>
	/// Set by OnStoneThrown and cleared once all stones settle; while it is null, Update does
	/// nothing.
	/// </summary>
	public CStone currentThrownStone;
	public bool isPaused;
	protected CMatchStarter starter;

	public virtual void Init(CMatchStarter starter, CurlingGameType gameType) {
		InitGame(starter, gameType);
		BeginPlay();
	}

	protected void InitGame(CMatchStarter starter, CurlingGameType gameType) {
		this.starter = starter;
		this.gameType = gameType;
		stonePrefab = starter.stonePrefab;
		ui = starter.matchUI;
		ui.match = this;
		gameType.Init(this);
		CreatePlayers();
	}

	protected virtual void BeginPlay() {
		gameType.StartMatch(CMatchParameters.InitParameters.activePlayerTag);
	}

	/// <summary>
	/// Tags come from players.Count, so the first human gets 0 and the second player, human or AI,
	/// gets 1.
	/// </summary>
	protected virtual void CreatePlayers() {
		CreateHumanPlayer();
		if (CMatchParameters.InitParameters.gameMode == MatchType.GameModePassToPlay) {
			CreateHumanPlayer();
		} else {
			CAiPlayer ai = Instantiate(starter.aiPrefab).GetComponent<CAiPlayer>();
			// AI strength is the player's level minus one; for example, level 3 gives 2.
			ai.Init(this, players.Count, Color.red, GGPlayerSettings.instance.Level() - 1);
			players.Add(ai);
		}
	}

	public void CreateHumanPlayer() {
		CHumanPlayer human = Instantiate(starter.humanPrefab).GetComponent<CHumanPlayer>();
		human.Init(this, ui.directionArrow, players.Count, players.Count == 0 ? Color.green : Color.red);
		players.Add(human);
	}

	public void StartRound() {
		foreach (CStone stone in thrown)
			Destroy(stone.gameObject);
		thrown.Clear();
		currentThrownStone = null;
	}

	public virtual void StartThrow(int activePlayerTag) {
		foreach (CStone stone in thrown)
			stone.SavePrevousState();
		players[activePlayerTag].StartThrow();
	}

	public void OnStoneCreated(CStone stone) {
		thrown.Add(stone);
	}

	public virtual void OnStoneThrown(CStone stone) {
		currentThrownStone = stone;
	}

	protected virtual void Update() {
		if (isPaused || currentThrownStone == null)
			return;
		if (IsAllBallsStill()) {
			CStone stone = currentThrownStone;
			// Cleared before reporting so the finished throw is reported once, even if
			// OnThrowFinished starts the next throw.
			currentThrownStone = null;
			gameType.OnThrowFinished(stone);
		} else {
			gameType.OnStonesNotStill();
		}
	}

	protected virtual bool IsAllBallsStill() {
		foreach (CStone stone in thrown)
			if (stone.isInGame && !stone.isStill)
				return false;
		return true;
	}

	public int OtherPlayerTag(int playerTag) {
		// Assumes two players: 0 maps to 1 and 1 maps to 0.
		return 1 - playerTag;
	}

	public virtual void OnGameWon(bool isPlayerWinner) {
		// Winner index 0 is the first player; the rematch panel opens when the animation calls
		// back.
		ui.gameDone.ShowAnim(MultiplayerGameDone.GameParams.FromMatch(this).SetWinnerIndex(isPlayerWinner ? 0 : 1).SetDelegate(OnGameWonComplete));
	}

	protected void OnGameWonComplete() {
		ui.rematchPanel.SetActive(true);
	}

	public virtual bool HasOpponentDeclinedRematch() {
		return false;
	}

	public virtual bool IsMultiplayerDisconnect() {
		return false;
	}

	public virtual void onRematch(bool success) {
		if (success)
			ScreenNavigation.instance.LoadMatch(CMatchParameters.InitParameters);
		else
			LoadNextScene();
	}

	public virtual void LoadNextScene() {
		ScreenNavigation.instance.LoadMain(true);
	}

	public virtual void PlayerWantsToExit() {
		ScreenNavigation.instance.LoadMain(false);
	}

	public virtual void SendPresetMessage(string message) {
	}

	public virtual void SendPointArrows(Vector3 dirArrowPoint, Vector3 spinArrowPoint) {
	}

	public virtual void SendBroomMarkerUpdate(Vector3 position, bool isEnabled) {
	}

	public virtual void SendSweepUpdate(bool shouldSweep) {
	}
}
