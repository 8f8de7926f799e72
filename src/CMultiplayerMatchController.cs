/*
 * Runs a two-device curling match on top of the single-device match controller. The local human is
 * player 0 and the remote opponent is player 1. Each side sends its own throws, aiming arrows,
 * broom marker, sweeping and settled stone positions, and reads the other side's through the
 * Deserialize switch. A canReceiveGameMessages gate closes while a shot settles or a board state
 * is applied; during that time, incoming throws, board states and the start signal wait in
 * storedMessages, and Update replays them one per frame. A disconnect pauses play, and a later
 * sync message rebuilds the opponent's board with tags and scores mirrored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CMultiplayerMatchController : CMatchController, DisconnectHandlerDelegate, GGNetworkDeserializer
{
	/// <summary>
	/// Minimum seconds between outgoing arrow, broom marker and sweep messages; each Send method
	/// counts its own timer down by the frame time.
	/// </summary>
	private const float timeBetweenArrowUpdates = 1f;
	private const float timeBetweenBroomMarkerUpdates = 1f;
	private const float timeBetweenSweepUpdates = 1f;
	/// <summary>
	/// Seconds the active player has per throw; only the local player running out ends the match.
	/// </summary>
	private const float multiplayerMaxTime = 30.0f;

	/// <summary>
	/// Receives any message type that the Deserialize switch does not handle itself.
	/// </summary>
	private GGNetworkDeserializer standardDeserializer;
	private GGNetwork net;
	
	public enum RematchStatus { None, Unknown, Accepted, Declined };
	/// <summary>
	/// Rematch answer of each side; both start Unknown, and the match reloads only once both are
	/// Accepted.
	/// </summary>
	private RematchStatus myRematchStatus = RematchStatus.Unknown, opponentRematchStatus = RematchStatus.Unknown;
	
	/// <summary>
	/// Countdowns for the throttled sends; they start at zero, so the first call of each Send
	/// method goes out at once.
	/// </summary>
	private float timeToArrowUpdate, timeToBroomMarkerUpdate, timeToSweepUpdate;
    /// <summary>
    /// Set on disconnect and cleared once a sync is sent or applied; while it is set, stored
    /// messages are not replayed.
    /// </summary>
    private bool shouldWaitOnSync;
    
    /// <summary>
    /// Buffer that every BALL_POSITION message is read into; a deferred update is copied out before
    /// storing, because the next message overwrites this object.
    /// </summary>
    private MBoardState boardState; // Received data
    /// <summary>
    /// One-shot flag raised after a remote board state has been applied; IsAllBallsStill consumes
    /// it while the opponent is active.
    /// </summary>
    private bool remoteAllBallsStill;
	/// <summary>
	/// Once set, Update skips normal play and only watches whether the opponent is still connected.
	/// </summary>
	private bool gameDone;

	protected DisconnectHandler disconnectHandler;
	/// <summary>
	/// Elo rating from before the up-front loss is booked, so a win can be recomputed from it;
	/// duration sums frame time for analytics.
	/// </summary>
	private float oldEloRating, duration;
    
    /// <summary>
    /// Queued incoming message; type picks which field holds the payload, and a BeginGame entry
    /// carries no payload.
    /// </summary>
    public class StoredMessage
    {
        public enum Type { ThrowBall, BoardState, BeginGame }
        public Type type;
        public MThrowStone throwBall;
        public MBoardState boardState;
    }
    
	/// <summary>
	/// FIFO of deferred messages: appended at the end, replayed from index 0.
	/// </summary>
	protected List<StoredMessage> storedMessages = new List<StoredMessage>();

	#region DisconnectHandler Delegate

	bool DisconnectHandlerDelegate.isGameRunning()
	{
		return !gameDone;
	}

	void DisconnectHandlerDelegate.OnGameShouldFinishBecauseOfDisconnect(bool currentPlayerForfeited, String msg)
	{
		FinishGameOnDisconnect(currentPlayerForfeited, msg);
	}

	void DisconnectHandlerDelegate.OnDisconnect()
	{
		// Replays of stored messages stay blocked until a sync restores a consistent board.
		shouldWaitOnSync = true;
		// With no network at all the match cannot resume, so it ends as a loss; otherwise time is
		// frozen while the handler waits for reconnection.
		if (!GGSupportMenu.instance.isNetworkConnected()) {
			gameDone = true;
			NavigationManager.instance.Pop(true);
			OnGameWon(false);
		} else {
			Time.timeScale = 0;
            isPaused = true;
		}
	}

	void DisconnectHandlerDelegate.OnReconnect(bool currentPlayerWasWaiting)
	{
		// Forfeit only when all three hold: the protocol version disallows chained disconnects,
		// this side was not the one waiting, and both sides dropped within the same chain;
		// otherwise messages queued during the outage are dropped.
		if (!MIntro.CanDoChainDisconnects(CMatchParameters.InitParameters.multiplayerParams.multiplayerVersion) &&
			!currentPlayerWasWaiting &&
			disconnectHandler.hasOpponentExitedInThisChain &&
			disconnectHandler.hasExitedInThisChain) {
			
			FinishGameOnDisconnect(true, "Disconnected! You forfeit the match!");
		}
		else {
			ClearStoredMessages();
		}

		// The side that stayed connected resumes time and sends the sync that the other side
		// applies in DoRemoteSync.
		if (currentPlayerWasWaiting) {
			Debug.Log("Returning to Both Connected");
			Time.timeScale = 1;
            isPaused = false;
			StartCoroutine(SendGameSync());
		}
	}

	void DisconnectHandlerDelegate.UpdateWaitingTime(float timeRemaining)
	{
		// Clamped so that a countdown past zero shows 0.
		ui.UpdateDisconnect(Mathf.Max(0, timeRemaining));
	}

	void DisconnectHandlerDelegate.StopShowingWaitingTime ()
	{
		ui.DeactivateDisconnect();
	}

	#endregion

	#region GGNetworkDeserializer

	void GGNetworkDeserializer.Deserialize(int type, GGNetwork net)
	{
		switch(type) {
		case GGNetworkTypeMappings.I_START_THROW:
			Debug.Log("Remote player threw stone");
			MThrowStone msgStartThrow = new MThrowStone(); msgStartThrow.Deserialize(net);
			OnRemoteThrowStone(msgStartThrow);
			break;
		
		case GGNetworkTypeMappings.CHOOSE_ARROW_DIRECTION:
			MChooseThrowDir msgChooseThrowDir = new MChooseThrowDir(); msgChooseThrowDir.Deserialize(net);
			OnRemoteChooseThrowDir(msgChooseThrowDir);
			break;

		case GGNetworkTypeMappings.BROOM_MARKER_UPDATE:
			MUpdateBroomMarker msgUpdateBroomMarker = new MUpdateBroomMarker(); msgUpdateBroomMarker.Deserialize(net);
			OnRemoteUpdateBroomMarker(msgUpdateBroomMarker);
			break;
		
		case GGNetworkTypeMappings.SWEEP_UPDATE:
			MUpdateSweep msgUpdateSweep = new MUpdateSweep(); msgUpdateSweep.Deserialize(net);
			OnRemoteSweepUpdate(msgUpdateSweep);
			break;
		
		case GGNetworkTypeMappings.BALL_POSITION:
			Debug.Log("Updating board state");
            // Read into the shared buffer; OnRemoteBoardUpdate then either applies it now or
            // stores a copy.
            boardState.Deserialize(net);
			OnRemoteBoardUpdate();
			break;
        
        case GGNetworkTypeMappings.SEND_PRESET_MESSAGE:
            MPresetMessage msgUpdateSendMsg = new MPresetMessage(); msgUpdateSendMsg.Deserialize(net);
            OnRemotePresetMessage(msgUpdateSendMsg);
            break;
		
		case GGNetworkTypeMappings.REMATCH_ACCEPT:
			OnOpponentAcceptRematch();
			break;
		
		case GGNetworkTypeMappings.REMATCH_DECLINE:
			OnOpponentDeclineRematch();
			break;

		case GGNetworkTypeMappings.GAME_SYNC:
			MGameSync msgGameSync = new MGameSync(); msgGameSync.Deserialize(net);
			OnRemoteSync(msgGameSync);
			break;

        case GGNetworkTypeMappings.BEGIN_PLAY:
            // The start signal is gated too, so it is replayed from storedMessages if play cannot
            // accept it yet.
            if(canReceiveGameMessages) BeginPlay();
            else StoreMessage(StoredMessage.Type.BeginGame);
            break;

		default:
			standardDeserializer.Deserialize(type, net);
			break;
		}
	}

	#endregion
	
	CRemotePlayer remotePlayer {
		get {
			// Valid only with exactly two players; CreatePlayers adds the human first, so index 1
			// is the remote player, and null is returned otherwise.
			return (players.Count == 2)? players[1] as CRemotePlayer : null;
		}
	}
	
	CHumanPlayer humanPlayer {
		// Index 0 is the local human, by the same creation order.
		get {
			return (players.Count == 2)? players[0] as CHumanPlayer : null;
		}
	}

	private bool _canReceiveGameMessages = true;
	/// <summary>
	/// Gate for incoming throws, board states and the start signal: opened by Init, StartThrow and
	/// OnGameWon, and closed by BeginPlay, SendBoardState and OnRemoteBoardUpdate.
	/// </summary>
	private bool canReceiveGameMessages {
		get {
			return _canReceiveGameMessages;
		}
		set {
			Debug.Log("CAN RECEIVE GAME MESSAGES: " + value);
			_canReceiveGameMessages = value;
		}
	}
	
	/// <summary>
	/// Seconds left in the current throw; reset to multiplayerMaxTime by each StartThrow.
	/// </summary>
	private float multiplayerTimer;
	
	// MonoBehaviour --------------------------------
	
	public override void Init(CMatchStarter starter, CurlingGameType gameType)
	{
		gameDone = false;
        // Must run first, because it creates net and disconnectHandler, which the lines below use.
        InitMultiplayerParams(gameType);
		InitGame(starter, gameType);
		ui.onStartServer = disconnectHandler.ReconnectToServer;
		ui.onStopServer = disconnectHandler.StopServer;
        
        // Tell it self(the server) that we are ready
        net.Send(GGNetworkTypeMappings.BEGIN_PLAY, true);
        // Stays visible until BeginPlay hides it.
        ui.waitingForOpponentToStartMessage.SetActive(true);
	}

    /// <summary>
    /// Charges the room fee, books a loss with the lowered Elo, and saves, so a match abandoned
    /// midway already counts as lost; UpdatePlayerOnWin reverses this on a win. It then subscribes
    /// to network messages, attaches a DisconnectHandler beside this object, and sizes the board
    /// buffer for both players' stones.
    /// </summary>
    private void InitMultiplayerParams(CurlingGameType gameType)
    {
		canReceiveGameMessages = true;
		
		shouldWaitOnSync = false;
		
		// Controlled deduction for retention:
		// In case the player closes the game or something bad happens during the game,
		// he will lose the match and will be deducted the room fee.
		GGPlayerSettings player = GGPlayerSettings.instance;
		oldEloRating = player.Model.eloRating;
		player.UpdateCoins(-MultiplayerRooms.instance.FindRoomByType(CMatchParameters.InitParameters.multiplayerParams.roomType).fee);
		
		// Update Elo AFTER updating coins, because the elo rank formula is based on the players coins
		player.Model.eloRating = NewEloRank(player, 0);
		
		// Increment loses here AFTER the EloRank computation, because the elo computation is based on losses + wins
		player.Model.multiplayerLoses += 1;
        
        // Save new elo
        player.Save();

		// Network
		net = GGNetwork.instance;
		net.onMessageReceived += OnRemoteMessageReceived;
		
		// Add disconnect handler
        GameObject go = new GameObject("DisconnectHandler");
        go.transform.parent = transform.parent;
        go.AddComponent< DisconnectHandler >();
        disconnectHandler = go.GetComponent< DisconnectHandler >();
        disconnectHandler.Init(this, CMatchParameters.InitParameters.multiplayerParams.supportRoomNameGUID);
        
        // Reset values
        boardState = new MBoardState();
        // Room for both players' stones; for example, 8 stones each gives 16 slots.
        boardState.Init(gameType.numStonesInGame * 2);
    }

	/// <summary>
	/// Elo update: rating + K * (score - expected), with score 1 for a win and 0 for a loss. For
	/// example, with K at 32 and both players at 1500, the expected score is 0.5, so a loss gives
	/// 1484 and a win gives 1516.
	/// </summary>
	private float NewEloRank(GGPlayerSettings player, float score) {
		float expectedScore = ExpectedEloScore(player, CMatchParameters.InitParameters.multiplayerParams.eloRank);
		return player.Model.eloRating + CMatchParameters.InitParameters.EloRatingK * (score - expectedScore);
	}

	/// <summary>
	/// Logistic expectation 1 / (1 + 10^((opponent - player) / 400)); a 1500 player facing a 1700
	/// opponent gets 1 / (1 + 10^0.5), about 0.24.
	/// </summary>
	private float ExpectedEloScore(GGPlayerSettings player, float opponentEloRank) {
		return 1.0f / (1.0f + (float) Math.Pow(10.0f, (opponentEloRank - player.Model.eloRating) / 400.0f));
	}
	
	void OnDisable()
	{
		// Unsubscribes, so a disabled controller no longer drains the shared network instance.
		net.onMessageReceived -= OnRemoteMessageReceived;
	}
	
	protected override void BeginPlay()
	{
        // Closing the gate here holds opponent throws until StartThrow reopens it.
        canReceiveGameMessages = false;
        
        ui.waitingForOpponentToStartMessage.SetActive(false);
        
		base.BeginPlay();
	}
	
	// MatchController
	
	protected override void CreatePlayers()
	{
		// This order fixes the indexes: human 0, remote 1.
		CreateHumanPlayer();
		CreateRemotePlayer();
	}
	
	public void CreateRemotePlayer()
	{
		GameObject rp = Instantiate(starter.remotePrefab);
		CRemotePlayer crp = rp.GetComponent< CRemotePlayer >();
		// The player count at this moment becomes the tag; after the human has been added it is 1,
		// and the colour is red.
		crp.Init(this, ui.directionArrow, players.Count, players.Count == 0 ? Color.green : Color.red);			
		players.Add(crp);
	}
	
	public override void StartThrow(int activePlayerTag)
	{
		Debug.Log("Match StartThrow");
		// The timer resets and the gate reopens only after base.StartThrow has set up the turn, so
		// a queued opponent throw is replayed on a later Update.
		multiplayerTimer = multiplayerMaxTime;
		base.StartThrow(activePlayerTag);
		canReceiveGameMessages = true;
	}
	
	protected override void Update()
	{
		if(gameDone)
		{
			// After the match only the opponent's presence matters: with nobody else connected,
			// the rematch is shown as declined.
			if(net.ConnectedPlayers() < 1)
			{
				opponentRematchStatus = RematchStatus.Declined;
				ui.UpdateRematchButton(opponentRematchStatus);
			}
			return;
		}
        
        // At most one stored message is replayed per frame, before new network data is polled.
        if(canReceiveGameMessages && 0 < storedMessages.Count)
            ReceiveStoredMessage();
        
        if(net.HasData())
            net.PollMessage(this);

		// While the connection is down, base match logic and the throw clock are frozen.
		if(!disconnectHandler.isConnectionOk)
			return;
		
		base.Update();
		
		duration += Time.deltaTime;	

 		if( players[gameType.activePlayerTag].inThrow )
		{
			// The clock is shown for whoever is throwing, but only tag 0, the local player, can
			// time out here.
			ui.SetTimer( Mathf.Max(multiplayerTimer,0), multiplayerMaxTime, gameType.activePlayerTag );
			multiplayerTimer -= Time.deltaTime;
			
			if(gameType.activePlayerTag != 0) return;
			if(multiplayerTimer > 0) return;

			// Display message
			GGNetwork.instance.StopServer();
			gameDone = true;
			UIDialog.instance.ShowOk("Timed Out", "You ran out of time", "OK", OnTimeout);
			isPaused = true;
		}
	}
	
	private void OnTimeout(bool success)
	{
		// Load off line menu here
		NavigationManager.instance.Pop(true);	
		OnGameWon(false);
	}
	
	public override void OnStoneThrown(CStone stone)
	{
		base.OnStoneThrown(stone);
		// Only the local player's own throws are sent; remote throws arrive as messages.
		if(gameType.activePlayerTag == 0)
			SendThrowStone(stone);
	}

	protected override bool IsAllBallsStill()
	{
		// The thrower's device decides when the shot has settled and sends the final positions;
		// the other side waits for that board state instead of trusting its own physics.
		if(gameType.activePlayerTag == 0)
		{
			bool allStill = base.IsAllBallsStill();
			// SendBoardState also closes the message gate.
			if( allStill ) SendBoardState();

			return allStill;
		}
		else
		{
			if(remoteAllBallsStill)
			{
				// Consumed once, so each received board state settles exactly one shot.
				remoteAllBallsStill = false;
				return true;
			}

			return false;
		}
	}
	
	public override void OnGameWon(bool isPlayerWinner)
	{	
		// Reopening the gate lets late messages be handled directly instead of queued.
		canReceiveGameMessages = true;
		
		// Game end
		gameDone = true;

		GGPlayerSettings player = GGPlayerSettings.instance;
		// Level values are captured before any win is booked, so the result screen can animate
		// from them.
		float levelProgressStart = player.LevelProgress();
		int playerLevelStart = player.Level();
		string playerLevelNameStart = player.LevelName();
		
		// Give coins to winner here
		int playerCoins = 0;
		// A loss leaves coins and score at 0, since the fee and the loss were already charged in
		// InitMultiplayerParams.
		float playerScore = 0;
		string statusText = String.Empty;
		if(isPlayerWinner) {
			playerCoins = MultiplayerRooms.instance.FindRoomByType(CMatchParameters.InitParameters.multiplayerParams.roomType).prize;
			playerScore = MultiplayerRooms.instance.FindRoomByType(CMatchParameters.InitParameters.multiplayerParams.roomType).score;
			UpdatePlayerOnWin(playerCoins, playerScore);
			statusText = "You Won!";
		} else {
			statusText = "You Lost";
		}
		// Sent on both outcomes, with 0 on a loss.
		UpdateLeaderboards(playerCoins);
		
		// If player leveled up, fire up event
		if(playerLevelStart < player.Level())
		{
			Analytics.instance.PlayerReachedNewLevel();
		}
		
		float finalLevelProgress = player.LevelProgress();
		string finalLevelName = player.LevelName();
		
		Analytics.instance.ReportMultiplayerMatchEnd(CMatchParameters.InitParameters.multiplayerParams.roomType.ToString());
		MainNavigationManager.InitParameters.multiplayerPush = true;
		MultiplayerGameDone.GameParams gameDoneParams = MultiplayerGameDone.GameParams.FromMatch(this)
			.SetWinnerIndex(isPlayerWinner ? 0 : 1)
			.SetWinnings(playerCoins)
			.SetLevels(levelProgressStart, finalLevelProgress)
			.SetLevelNames(playerLevelNameStart, finalLevelName)
			.SetPlayerLevels(playerLevelStart.ToString(), CMatchParameters.InitParameters.multiplayerParams.opponentLevel.ToString())
			;
		
		SetUpRematchButtons(isPlayerWinner);
		Debug.Log("BEFORE ACHIVEMENT");
		Debug.Log("SHOW ANIM");
		ui.gameDone.ShowAnim(gameDoneParams.SetDelegate(() => {
			Debug.Log("Done");
			OnGameWonComplete();
		}));
		Analytics.instance.ReportMultiplayerDuration(CMatchParameters.InitParameters.multiplayerParams.roomType.ToString(), duration);
		
		// Game Services
		BehaviourSingletonInit<GameNetwork>.instance.reportScore((int)(GGPlayerSettings.instance.Model.gamesWon * 10));
	}
	
	/// <summary>
	/// Undoes the up-front loss: Elo is recomputed with score 1 from the rating saved at start, the
	/// booked loss becomes a win, and the prize is added on top of the fee already paid.
	/// </summary>
	private void UpdatePlayerOnWin(int coinsVal, float scoreVal)
	{
		// Load details from prefs and update them
		GGPlayerSettings player = GGPlayerSettings.instance;
		player.Model.eloRating = oldEloRating;
		player.Model.eloRating = NewEloRank(player, 1);
		player.Model.multiplayerWins += 1;
		player.Model.multiplayerLoses -= 1;
		player.Model.gamesWon += scoreVal;
		player.Model.gamesWonSinceLastSync += scoreVal;
        player.UpdateCoins(coinsVal);
        
        // Save
        player.Save();
    }
    
    private void UpdateLeaderboards(int score)
    {
        GGServerRequestsBackend.UpdateRequest request = new GGServerRequestsBackend.UpdateRequest(GGPlayerSettings.instance.Level(), GGPlayerSettings.instance.Model.name, GameConstants.Instance.CountryForFlag(GGPlayerSettings.instance.Model.flag).countryName.ToLower());
        request.SetScore(score);
        
        BehaviourSingletonInit<GGServerRequestsBackend>.instance.UpdateUser(request, null);
    }
    
	private void SetUpRematchButtons(bool isPlayerWinner)
	{
		MultiplayerRooms.RoomInfo roomType = MultiplayerRooms.instance.FindRoomByType(CMatchParameters.InitParameters.multiplayerParams.roomType);
		
		// If player coins fall below the room fee, disable rematch button
		int opponentRemainingCoins = (CMatchParameters.InitParameters.multiplayerParams.opponentCoins 
			+ (isPlayerWinner? -roomType.fee : roomType.prize)
			);
		// No opponent left disables every rematch control; if either side cannot pay the fee, only
		// rematch is disabled; otherwise the button shows the opponent's current answer.
		if(net.ConnectedPlayers() < 1) { // If the user is the only one in the server
			ui.DisableRematchButtons();
		} else if(opponentRemainingCoins < roomType.fee 
			|| GGPlayerSettings.instance.Model.coins < roomType.fee) // If the opponent or I cannot afford the match
		{
			ui.DisableRematchOnly();
		} else {
			ui.UpdateRematchButton(opponentRematchStatus);
		}
	}

	/// <summary>
	/// Reports the finished match to the active story achievement and writes its progress before
	/// and after into the result params; it does nothing when no achievement is active.
	/// </summary>
	private void UpdateAchivement(MultiplayerGameDone.GameParams p, bool isPlayerWinner, int coins) {
		GGStoryAchivementBase active = GGStoryAchivementsController.instance.activeAchivement;
		if(active != null) {
			Debug.Log("Active Achivement " + active.name + " player won " + isPlayerWinner + " coins " + coins);
			// Get media with achivement progress before updating
			float prevProgress = active.progress;
			active.ReportGameFinished(new GGStoryAchivementBase.GameFinishedParams() {
				initParameters = CMatchParameters.InitParameters,
				isPlayerWinner = isPlayerWinner,
				coinsWon = coins
			});
			float nextProgress = active.progress;
			Debug.Log("Prev progress " + prevProgress + " next progress " + nextProgress);
			p.SetMissionProgress(active.name, prevProgress, nextProgress);
		}
	}

	public override bool HasOpponentDeclinedRematch()
	{
		return opponentRematchStatus == RematchStatus.Declined;
	}

	public override bool IsMultiplayerDisconnect()
	{
		// True whenever the match has ended, by any path that sets gameDone.
		return gameDone;
	}
	
	public override void PlayerWantsToExit()
	{
		// Remove from server here
		GGNetwork.instance.StopServer();
		
		// Return to main navigation menu
		base.PlayerWantsToExit();
	}
	
	// UIGameDoneDelegate
	
	public override void LoadNextScene()
	{
		// Declining tells the opponent before leaving the server, so their button can show the
		// decline.
		myRematchStatus = RematchStatus.Declined;
		net.Send(GGNetworkTypeMappings.REMATCH_DECLINE, true);
		
		// Remove from server here
		GGNetwork.instance.StopServer();
		
		ScreenNavigation.instance.LoadMain(true);
	}
	
	public override void onRematch(bool success)
	{
		if( success )
		{
			SendRematchRequest();
		}
		else
		{
			LoadNextScene();
		}
	}
	
	// Private methods
	
	void ClearGame()
	{
		// Resets every player's throw state and the current stone, then starts a fresh round;
		// DoRemoteSync calls this before rebuilding the board.
		foreach( CPlayerBase player in players )
		{
			player.ClearThrow();
		}
		
		currentThrownStone = null;
		
		StartRound();
	}

	void OnApplicationPause(bool paused)
	{
		// Backgrounding the app drops the server connection, and returning reconnects.
		if (paused) {
			disconnectHandler.StopServer();
		} else {
			disconnectHandler.ReconnectToServer();
		}
	}
	
	#region Network Sending
	
	private void SendThrowStone(CStone stone)
	{
		MThrowStone msgSt = new MThrowStone();
		// The final position without spin and the spin displacement are sent as separate fields.
		msgSt.stonePosition = stone.lastThrow.finalPosWithoutSpin;
		msgSt.spinx = stone.lastThrow.spinDisplacement;
		msgSt.Send(net);
	}

	private void SendBoardState()
	{
		Debug.Log("Sending board state");
		// Closes the gate until the next StartThrow, so opponent messages are queued in between.
		boardState.Send(thrown, net);
		canReceiveGameMessages = false;
	}

	private void SendRematchRequest()
	{
		myRematchStatus = RematchStatus.Accepted;
		net.Send(GGNetworkTypeMappings.REMATCH_ACCEPT, true);
		
		// If the opponent's accept has already arrived, the starting player is swapped (tag 0
		// becomes 1 and vice versa) and the match reloads; OnOpponentAcceptRematch does the same
		// when the opponent answers second.
		if( opponentRematchStatus == RematchStatus.Accepted )
		{
			// Load game here
            Analytics.instance.ReportMultiplayerRematch(CMatchParameters.InitParameters.multiplayerParams.roomType.ToString(), true);
            CMatchParameters.InitParameters.activePlayerTag = CMatchParameters.InitParameters.activePlayerTag == 0 ? 1 : 0;
			ScreenNavigation.instance.LoadMatch(CMatchParameters.InitParameters);
			return;
		}
		else if(opponentRematchStatus == RematchStatus.Unknown)
		{
            Analytics.instance.ReportMultiplayerRematch(CMatchParameters.InitParameters.multiplayerParams.roomType.ToString(), false);
			ui.RematchSent();
		}
	}

    public override void SendPresetMessage(string message)
    {
        MPresetMessage msgSend = new MPresetMessage();
        msgSend.msg = message;
        msgSend.Send(net);
        
        // Display message
        if(gameType.IsGameWon()) {
            ui.RematchMessageToOpponent(message);
        }
        else {
            ui.MessageToOpponent(message);
        }
    }

	public override void SendPointArrows(Vector3 dirArrowPoint, Vector3 spinArrowPoint)
	{
		// Counted down by the frame time on each call; called every frame at 60 fps, a message
		// goes out about every 60 calls.
		timeToArrowUpdate -= Time.deltaTime;
		if( timeToArrowUpdate <= 0.0f )
		{
			timeToArrowUpdate = timeBetweenArrowUpdates;
			MChooseThrowDir msgCD = new MChooseThrowDir();
			msgCD.directionArrow = dirArrowPoint;
			msgCD.spinArrow = spinArrowPoint;
			msgCD.Send(net);
		}
	}

	public override void SendBroomMarkerUpdate (Vector3 position, bool isEnabled)
	{
		timeToBroomMarkerUpdate -= Time.deltaTime;
		if(timeToBroomMarkerUpdate <= 0.0f)
		{
			timeToBroomMarkerUpdate = timeBetweenBroomMarkerUpdates;
			MUpdateBroomMarker msg = new MUpdateBroomMarker();
			msg.position = position;
			msg.isEnabled = isEnabled;
			msg.Send(net);
		}
	}

	public override void SendSweepUpdate (bool shouldSweep)
	{
		// Sweeping is sent only during the local player's own turn.
		if(gameType.activePlayerTag != humanPlayer.playerTag)
			return;

		timeToSweepUpdate -= Time.deltaTime;
		if(timeToSweepUpdate <= 0.0f)
		{
			timeToSweepUpdate = timeBetweenSweepUpdates;
			MUpdateSweep msg = new MUpdateSweep();
			msg.shouldSweep = shouldSweep;
			msg.Send(net);
		}
	}

	#endregion

	#region Disconnects

	private void FinishGameOnDisconnect(bool currentPlayerForfeited, String msg)
	{
		// Undoes any time freeze from OnDisconnect, so the result text and animations run.
		Time.timeScale = 1;
        isPaused = false;
		gameDone = true;
		ui.showText(msg, () => {
			// The text's callback reports the outcome: a win when the opponent forfeited, a loss
			// when this player did.
			if(!currentPlayerForfeited)
			{
				NavigationManager.instance.Pop(true);	
				OnGameWon(true);
			}
			else
			{
				NavigationManager.instance.Pop(true);
				OnGameWon(false);
			}
		});
	}
	
	/// <summary>
	/// Waits until queued actions have run or the game is decided, and, for protocol versions that
	/// require it, until the gate is open. It then sends the active tag, both scores, camera and
	/// sweep state and stone data; DoRemoteSync applies this message on the other side.
	/// </summary>
	IEnumerator SendGameSync()
	{
		Debug.Log("send game sync");
		while((!(GGActionQueue.instance.IsEmpty() || gameType.IsGameWon())) || 
			(MIntro.ShouldCheckIfCanSendMessagesOnDisconnects(CMatchParameters.InitParameters.multiplayerParams.multiplayerVersion)
				&&
				!canReceiveGameMessages)) 
		{
			yield return null;
		}

		MGameSync syncMsg = new MGameSync();
		syncMsg.activePlayerTag = gameType.activePlayerTag;
		syncMsg.p1Score = gameType.score[0];
		syncMsg.p2Score = gameType.score[1];
		syncMsg.isCamMoving = ui.camBeh.IsMoving();
		syncMsg.isSweepFollowing = ui.AreSweepersFollowing();
		syncMsg.InitStoneData(thrown, players[gameType.activePlayerTag].inThrow);
		syncMsg.Send(net);

		shouldWaitOnSync = false;
	}

	private bool IsPlayerInThrow()
	{
		foreach(CPlayerBase player in players)
		{
			if (player.inThrow)
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	#region Network Deserializing

	private void OnRemoteThrowStone(MThrowStone mThrowStone)
	{
		Debug.Log("Remote Throw Ball");
        if(canReceiveGameMessages) {
            remotePlayer.ThrowStone(mThrowStone);
            StartCoroutine(DoOnRemoteThrowBall(mThrowStone));
        }
        else
            StoreMessage(mThrowStone);
	}
    
    /// <summary>
    /// Yields each frame until the active player is in a throw, then ends.
    /// </summary>
    IEnumerator DoOnRemoteThrowBall(MThrowStone tb)
    {
        while(true)
        {
            if(players[gameType.activePlayerTag].inThrow) break;
            yield return null;
        }
    }

	private void OnRemoteChooseThrowDir(MChooseThrowDir mChooseThrowDir)
	{
		remotePlayer.RemoteArrowsUpdate(mChooseThrowDir);
	}
	
	private void OnRemoteUpdateBroomMarker(MUpdateBroomMarker mUpdateBroomMarker)
	{
		remotePlayer.RemoteBroomMarkerUpdate(mUpdateBroomMarker);
	}

	private void OnRemoteSweepUpdate(MUpdateSweep mUpdateSweep)
	{
		ui.SweepersSetSweep(mUpdateSweep.shouldSweep);
	}
	
	private void OnRemoteBoardUpdate()
	{
		Debug.Log("Remote board update");
        
        // Applying a board state closes the gate until the next StartThrow. A board state arriving
        // while the gate is closed is copied out of the shared buffer first, since the next
        // BALL_POSITION message overwrites it.
        if(canReceiveGameMessages) {
            canReceiveGameMessages = false;
            StartCoroutine(DoOnBoardUpdate());
        } else {
            MBoardState remoteData = new MBoardState();
            remoteData.Init(boardState);
            StoreMessage(remoteData);
        }
	}

	private IEnumerator DoOnBoardUpdate()
	{
		// A count mismatch is only logged; stones are then updated by index over the local list.
		if(boardState.stonesCount != thrown.Count)
		{
			Debug.LogError("Error, incorrect number of thrown balls!");
			Debug.Log(boardState.stonesCount);
			Debug.Log(thrown.Count);
		}
		
		for(int i = 0; i < thrown.Count; i++)
		{
			thrown[i].RemoteStoneUpdate(boardState.stones[i]);
		}
		// One physics step passes before the shot counts as settled, so the applied positions are
		// in place when IsAllBallsStill reports true.
		yield return new WaitForFixedUpdate();
		remoteAllBallsStill = true;
	}

	private void OnRemotePresetMessage(MPresetMessage mPresetMessage)
	{
		Debug.Log("Remote sent a message");
        
        if(gameType.IsGameWon()) {
            ui.RematchMessageFromOpponent(mPresetMessage.msg);
        } else {
            ui.MessageFromOpponent(mPresetMessage.msg);
        }
	}

	private void OnOpponentAcceptRematch()
	{
		opponentRematchStatus = RematchStatus.Accepted;
		
		// The opponent accepted second and this side's accept already went out, so the match
		// reloads with the starting player swapped.
		if(myRematchStatus == RematchStatus.Accepted)
		{
            Analytics.instance.ReportMultiplayerRematch(CMatchParameters.InitParameters.multiplayerParams.roomType.ToString(), true);
            CMatchParameters.InitParameters.activePlayerTag = CMatchParameters.InitParameters.activePlayerTag == 0 ? 1 : 0;
			ScreenNavigation.instance.LoadMatch(CMatchParameters.InitParameters);
		}
		else if(myRematchStatus == RematchStatus.Unknown)
		{
            Analytics.instance.ReportMultiplayerRematch(CMatchParameters.InitParameters.multiplayerParams.roomType.ToString(), false);
			ui.UpdateRematchButton(opponentRematchStatus);
		}
	}

	
	private void OnOpponentDeclineRematch()
	{
		opponentRematchStatus = RematchStatus.Declined;
		ui.UpdateRematchButton(opponentRematchStatus);
	}
	
	private void OnRemoteMessageReceived(GGNetwork net)
	{
		// Drains every pending message at once, but only in multiplayer mode.
		if(CMatchParameters.InitParameters.gameMode == MatchType.GameModeMultiplayer)
		{
			while(net.HasData())
			{
				net.PollMessage(this);
			}
		}
	}

	private void OnRemoteSync (MGameSync mGameSync)
	{
		Debug.Log("OnRemoteSync");
		// Unfreezes the time set by OnDisconnect before the rebuild begins.
		Time.timeScale = 1;
        isPaused = false;

		StartCoroutine(DoRemoteSync(mGameSync));
	}

	private IEnumerator DoRemoteSync(MGameSync mGameSync)
	{
		while((!(GGActionQueue.instance.IsEmpty() || gameType.IsGameWon())) || 
			(MIntro.ShouldCheckIfCanSendMessagesOnDisconnects(CMatchParameters.InitParameters.multiplayerParams.multiplayerVersion)
				&&
				!canReceiveGameMessages)) 
		{
			yield return null;
		}

		ClearGame();
		// The sender's view is mirrored, because its player 0 is this side's player 1, so the
		// active tag, the two scores and each stone's owner are swapped. For example, a sync with
		// activePlayerTag 0 and scores 3 and 1 makes the opponent active here, with this side on 1
		// and the opponent on 3.
		gameType.activePlayerTag = (mGameSync.activePlayerTag == 0) ? 1 : 0;
		Debug.Log(gameType.activePlayerTag);


		gameType.score[0] = mGameSync.p2Score;
		gameType.score[1] = mGameSync.p1Score;
		// Stone creation stops at both players' worth of stones, logging an error if the sync
		// holds more.
		int maxStones = gameType.numStonesInGame * 2;
		int createdStones = 0;
		if (mGameSync.thrown != null) {
			foreach (StoneData stone in mGameSync.thrown) {
				if (createdStones >= maxStones) {
					Debug.LogError("Error, too many stones in game sync!");
					break;
				}
				int 	stoneTag = stone.playerTag == 0 ? 1 : 0;
				CStone s = players[stoneTag].CreateStone(stonePrefab);
				s.RemoteStoneUpdate(stone);
				createdStones++;
			}
		}

		// Throw, camera and sweep state are restored only when at least one stone exists, and each
		// uses the last stone created.
		bool hasThrownStone = thrown.Count > 0;

		if(mGameSync.inThrow && hasThrownStone) {
			ui.SetActivePlayer(gameType.activePlayerTag);
			players[gameType.activePlayerTag].StartThrow(thrown[thrown.Count - 1]);
		}

		if(mGameSync.isCamMoving && hasThrownStone) {
			ui.camBeh.Follow(thrown[thrown.Count - 1].transform);
			base.OnStoneThrown(thrown[thrown.Count - 1]);
		}
		
		if(mGameSync.isSweepFollowing && hasThrownStone) {
			ui.SweepersFollowStone(thrown[thrown.Count - 1]);
		}

		gameType.UpdateScoresAndUI();
		gameType.UpdateFinalScores();
        
		// Clearing this lets ReceiveStoredMessage replay queued messages again.
		shouldWaitOnSync = false;
	}
    #endregion
    
    #region Stored Messages methods
    
    void StoreMessage(MThrowStone ts)
    {
        Debug.Log("Storing message");
        // No type is set, so the default first enum value, ThrowBall, applies.
        storedMessages.Add(new StoredMessage{
            throwBall = ts
        });
    }
    
    void StoreMessage(MBoardState state)
    {
        Debug.Log("Storing message");
        storedMessages.Add(new StoredMessage {
            type = StoredMessage.Type.BoardState,
            boardState = state
        });
    }

    void StoreMessage(StoredMessage.Type msgType)
    {
        Debug.Log("Storing Message");
        storedMessages.Add(new StoredMessage {
            type = msgType
        });
    }
    
    /// <summary>
    /// Replays the oldest queued message through the same handler a live message uses; it does
    /// nothing while the gate is closed or a sync is pending.
    /// </summary>
    void ReceiveStoredMessage()
    {
        if(storedMessages.Count == 0 || !canReceiveGameMessages || shouldWaitOnSync) return;

        Debug.Log("Loading message from stored");
        StoredMessage ts = storedMessages[0];
        storedMessages.RemoveAt(0);
        
        switch(ts.type)
        {
        case StoredMessage.Type.ThrowBall:
            OnRemoteThrowStone(ts.throwBall);
            break;
        
        case StoredMessage.Type.BoardState:
            // The stored copy becomes the buffer that DoOnBoardUpdate reads.
            boardState = ts.boardState;
            OnRemoteBoardUpdate();
            break;

        case StoredMessage.Type.BeginGame:
            BeginPlay();
            break;
        
        default:
            Debug.Log("shouldn't happen");
            break;
        }
    }
    
    void ClearStoredMessages()
    {
        storedMessages.Clear();
    }
    
    #endregion
}
