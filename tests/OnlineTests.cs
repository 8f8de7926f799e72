/*
 * Plays online matches through a relay server. The local game uses GGNetwork.instance, and `peer`,
 * a second connection, acts as the opponent's device. This class reads what the peer receives into
 * `got`, keyed by message type, where a later message of the same type replaces the earlier one.
 * `Until` runs frames, sleeps briefly and polls the peer, so both sides move forward together.
 * `Start` joins the room, loads a multiplayer match, answers the local side's begin message and
 * waits for the first turn. The tests cover message round trips, early messages, fees and ratings,
 * rematches, timers, drops, resync and forfeits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using T = GGNetworkTypeMappings;

// The local side plays in the Match scene; `peer`, a second GGNetwork on the relay, is the opponent's device.
[Collection("engine")]
public class OnlineTests : IDisposable, GGNetworkDeserializer {
	/// <summary>
	/// Being static, the relay starts once for the class and every test uses its port.
	/// </summary>
	static readonly int port = GGRelayServer.Start(0);
	readonly TextWriter console = Console.Out;
	readonly StringWriter log = new StringWriter();
	readonly GGNetwork peer = new GGNetwork();
	readonly string room = Guid.NewGuid().ToString("N");
	/// <summary>
	/// Values are dynamic so tests can assign them straight to typed message locals.
	/// </summary>
	readonly Dictionary<int, dynamic> got = new Dictionary<int, dynamic>();
	CMultiplayerMatchController match;
	static GGPlayerSettings.PlayerModel Me => GGPlayerSettings.instance.Model;

	public OnlineTests() {
		EngineHost.Reset();
		// The save folder reuses the room id, so each test gets its own folder.
		EngineHost.persistentDataPath = Path.Combine(Path.GetTempPath(), "online-" + room);
		GGNetwork.port = port;
		GGSupportMenu.instance.networkConnected = true;
		Program.RegisterScenes();
		Console.SetOut(log);
	}

	public void Dispose() {
		peer.StopServer();
		GGNetwork.instance.StopServer();
		Console.SetOut(console);
	}

	void GGNetworkDeserializer.Deserialize(int type, GGNetwork net) {
		// Types with a message class get their fields read from the stream. Any other type is
		// stored as its number, which only records that it arrived. Board messages get 12 stone
		// slots before reading.
		dynamic m = type switch {
			T.I_START_THROW => new MThrowStone(),
			T.CHOOSE_ARROW_DIRECTION => new MChooseThrowDir(),
			T.BROOM_MARKER_UPDATE => new MUpdateBroomMarker(),
			T.SWEEP_UPDATE => new MUpdateSweep(),
			T.SEND_PRESET_MESSAGE => new MPresetMessage(),
			T.BALL_POSITION => new MBoardState { stones = new StoneData[12] },
			T.GAME_SYNC => new MGameSync(),
			_ => (object)type
		};
		if (!(m is int))
			m.Deserialize(net);
		got[type] = m;
	}

	// Frames with a short sleep each, so what the relay passes arrives in time; the peer reads one message a frame.
	void Until(Func<bool> done, int max = 3000) {
		// The loop stops early when done() holds. Otherwise it fails after max frames.
		for (int i = 0; i < max && !done(); i++) {
			EngineHost.RunFrame();
			Thread.Sleep(1);
			if (peer.HasData())
				peer.PollMessage(this);
		}
		Assert.True(done());
	}

	bool Said(string pattern) => Regex.IsMatch(log.ToString(), pattern, RegexOptions.Singleline);

	void Join() {
		peer.JoinRoom(room);
		GGNetwork.instance.JoinRoom(room);
		// Both sides must see one other player before any match message is sent.
		while (peer.ConnectedPlayers() < 1 || GGNetwork.instance.ConnectedPlayers() < 1)
			Thread.Sleep(1);
	}

	void Start(int tag, int version = 3) {
		Join();
		// The match is set up as multiplayer with the given local active tag and protocol version.
		// Version 3 is the default.
		CMatchParameters.CMatchParams p = CMatchParameters.CMatchParams.CreateDefault();
		p.gameMode = MatchType.GameModeMultiplayer;
		p.activePlayerTag = tag;
		p.player2Name = "Rival";
		p.multiplayerParams.supportRoomNameGUID = room;
		p.multiplayerParams.multiplayerVersion = version;
		p.multiplayerParams.eloRank = 1200;
		p.multiplayerParams.opponentCoins = 500;
		ScreenNavigation.instance.LoadMatch(p);
		// Clearing after the load makes sure the begin message waited for comes from this match.
		got.Clear();
		Until(() => got.ContainsKey(T.BEGIN_PLAY));
		match = (CMultiplayerMatchController)MatchScene.ui.match;
		// The peer's reply lets the local side begin, and the test then waits for the given
		// player's first turn.
		peer.Send(T.BEGIN_PLAY, true);
		Until(() => match.players[tag].inThrow);
	}

	// The local human throws; the peer gets the throw and, once the stones rest, the board.
	void LocalThrow(float x, float z) {
		// Player 0 is the local human. The test waits for the board message sent once the stones
		// rest.
		MatchRun.Turn((CHumanPlayer)match.players[0], new Vector3(x, 0, z), false);
		Until(() => got.ContainsKey(T.BALL_POSITION));
	}

	/// <summary>
	/// Sends the peer's board: the count, then each stone with its tag flipped, since each side
	/// numbers itself 0. The last stone is moved to `moved` to show that the other side's copy came
	/// to rest somewhere else.
	/// </summary>
	void SendBoard(Vector3 moved) {
		peer.BeginMessage(T.BALL_POSITION);
		peer.Write(match.thrown.Count);
		foreach (CStone s in match.thrown) {
			var d = new StoneData(s) { playerTag = 1 - s.playerTag };
			if (s == match.thrown.Last())
				d.stonePosition = moved;
			d.Write(peer);
		}
		peer.EndMessage();
	}

	static void Near(Vector3 a, Vector3 b) => Assert.True((a - b).magnitude < 0.01f, a + " != " + b);

	/// <summary>
	/// Builds a string of the stones in order, so two lists compare equal only if their positions,
	/// tags and order all match.
	/// </summary>
	static string Key(IEnumerable<(Vector3 p, int tag)> stones) => string.Join(" ", stones.Select(s => s.p + "/" + s.tag));

	[Fact]
	public void OneTurnEachWayGoesThroughTheRelayAndTheBoardOfTheThrowerIsApplied() {
		Start(0);
		LocalThrow(0, -14.1f);
		CStone mine = match.thrown[0];
		MThrowStone thrown = got[T.I_START_THROW];
		MBoardState board = got[T.BALL_POSITION];
		Assert.True(got.ContainsKey(T.CHOOSE_ARROW_DIRECTION));
		// The throw message carries the spin-free final position, and the board carries where the
		// stone came to rest.
		Assert.Equal(mine.lastThrow.finalPosWithoutSpin, thrown.stonePosition);
		Assert.Equal((1, mine.position), (board.stonesCount, board.stones[0].stonePosition));
		Until(() => match.players[1].inThrow);
		Vector3 aim = new Vector3(0.5f, 0.1f, 10);
		// A remote aim moves the local direction arrow.
		new MChooseThrowDir { directionArrow = aim, spinArrow = aim + Vector3.right }.Send(peer);
		Until(() => (MatchScene.ui.directionArrow.pointingTo - aim).magnitude < 0.01f);
		new MThrowStone { stonePosition = new Vector3(0.4f, 0, -13.5f) }.Send(peer);
		// The remote stone is simulated locally until it is still, at z below 0.
		Until(() => match.currentThrownStone == match.thrown[1] && match.thrown[1].isStill && match.thrown[1].position.z < 0);
		Vector3 rest = mine.position + new Vector3(0.3f, 0, 1);
		SendBoard(rest);
		Until(() => match.players[0].inThrow);
		// The thrower's board replaces the local result before the local player's next turn.
		Near(rest, match.thrown[1].position);
		Assert.Equal(1, match.thrown[1].playerTag);
	}

	[Fact]
	public void MessagesReadBackTheFieldsTheyWrote() {
		GGNetwork net = GGNetwork.instance;
		Join();
		Vector3 a = new Vector3(1.5f, 0.1f, -3.25f), b = new Vector3(-2, 0, 7.125f);
		// Here the local side sends and the peer reads, so every field must come back as written.
		new MThrowStone { stonePosition = a, spinx = -0.75f }.Send(net);
		new MChooseThrowDir { directionArrow = a, spinArrow = b }.Send(net);
		new MUpdateBroomMarker { position = b, isEnabled = true }.Send(net);
		new MUpdateSweep { shouldSweep = true }.Send(net);
		new MPresetMessage { msg = "Nice shot!" }.Send(net);
		Until(() => got.Count == 5);
		MThrowStone t = got[T.I_START_THROW];
		MChooseThrowDir d = got[T.CHOOSE_ARROW_DIRECTION];
		MUpdateBroomMarker m = got[T.BROOM_MARKER_UPDATE];
		MUpdateSweep w = got[T.SWEEP_UPDATE];
		MPresetMessage p = got[T.SEND_PRESET_MESSAGE];
		Assert.Equal((a, -0.75f, a, b, b, true, true, "Nice shot!"), (t.stonePosition, t.spinx, d.directionArrow, d.spinArrow, m.position, m.isEnabled, w.shouldSweep, p.msg));
	}

	[Fact]
	public void ThrowAndBoardArrivingBeforeTheRemoteTurnAreStoredAndReplayedInOrder() {
		Start(0);
		LocalThrow(0, -14.1f);
		// The remote throw and board arrive before the local side hands over the turn. Both are
		// stored and replayed in order once the remote turn begins.
		new MThrowStone { stonePosition = new Vector3(0.4f, 0, -13.5f) }.Send(peer);
		Vector3 rest = match.thrown[0].position + new Vector3(-0.3f, 0, 1.1f);
		peer.BeginMessage(T.BALL_POSITION);
		peer.Write(2);
		// The board's first stone is the local stone, with tag 1 from the peer's view. Its second
		// stone is the remote stone at `rest`, with tag 0.
		new StoneData(match.thrown[0]) { playerTag = 1 }.Write(peer);
		new StoneData(match.thrown[0]) { stonePosition = rest, playerTag = 0 }.Write(peer);
		peer.EndMessage();
		// The count is 3 because the local player's new stone in hand counts too.
		Until(() => match.players[0].inThrow && match.thrown.Count == 3);
		Assert.True(Said("Storing message.*Storing message.*Match StartThrow.*Loading message from stored.*Remote Throw Ball.*Loading message from stored.*Remote board update"));
		Near(rest, match.thrown[1].position);
	}

	[Fact]
	public void FeeAndLossAreTakenAtTheStartAndAWinTurnsThemIntoPrizeEloAndWins() {
		Start(1);
		// Starting the match already takes the fee, lowers the Elo rating and counts a loss.
		Assert.Equal((450, 992.31f, 0, 1), (Me.coins, (float)Math.Round(Me.eloRating, 2), Me.multiplayerWins, Me.multiplayerLoses));
		match.OnGameWon(false);
		// Losing after that takes nothing more.
		Assert.Equal((450, 1), (Me.coins, Me.multiplayerLoses));
		Start(1);
		match.OnGameWon(true);
		// After a second match is won, coins are back at 500 and the Elo rating rises. The loss
		// counted at the start is taken back, so losses stay at 1 and wins become 1.
		Assert.Equal((500, 1016.88f, 1, 1, 1f), (Me.coins, (float)Math.Round(Me.eloRating, 2), Me.multiplayerWins, Me.multiplayerLoses, Me.gamesWon));
		Assert.Contains("\"coins\":500", File.ReadAllText(Path.Combine(EngineHost.persistentDataPath, "player.json")));
		Assert.True(Said(@"update user Player, level 1, country united states, score 0.*score 100.*multiplayer match end, room Club"));
	}

	[Fact]
	public void RematchStartsWithTheOtherSideWhenBothAcceptAndShowsADecline() {
		Start(0);
		match.OnGameWon(true);
		peer.Send(T.REMATCH_ACCEPT, true);
		// The peer asks for a rematch first, and the label shows the request.
		Until(() => MatchScene.ui.rematchLabel.text == "Opponent wants a rematch!");
		Until(() => MatchScene.ui.rematchPanel.activeSelf);
		EngineHost.Send("RematchButton", "OnClick");
		Until(() => got.ContainsKey(T.REMATCH_ACCEPT) && MatchScene.ui.match != null && MatchScene.ui.match != match);
		// The rematch swaps the sides, so the local active tag goes from 0 to 1.
		Assert.Equal(1, CMatchParameters.InitParameters.activePlayerTag);
		match = (CMultiplayerMatchController)MatchScene.ui.match;
		match.OnGameWon(false);
		Until(() => MatchScene.ui.rematchPanel.activeSelf);
		EngineHost.Send("RematchButton", "OnClick");
		Assert.Equal("Rematch sent, waiting for the opponent", MatchScene.ui.rematchLabel.text);
		// When the local side asks first, the peer's decline changes the label.
		peer.Send(T.REMATCH_DECLINE, true);
		Until(() => match.HasOpponentDeclinedRematch());
		Assert.Equal("Opponent declined the rematch", MatchScene.ui.rematchLabel.text);
	}

	[Fact]
	public void LettingTheTurnTimerRunOutShowsTimedOutAndLoses() {
		Start(0);
		EngineHost.RunUntil(() => Said("Timed Out"), 1600);
		// The 30-second turn timer counts down to 1s, and then the local side leaves the room.
		Assert.True(Said(@"\[Timer\] Player: 30s.*Player: 1s.*GGNetwork: leave room"));
		Assert.False(GGNetwork.instance.isConnected);
		EngineHost.Send("UIDialog", "OnOK");
		EngineHost.RunUntil(() => MatchScene.ui.rematchPanel.activeSelf, 500);
		Assert.Equal("Rival Wins!", MatchScene.ui.gameDone.winnerLabel.text);
	}

	[Fact]
	public void AfterADropTheSideThatStayedSendsTheGameAndTheOtherRebuildsTheSameStonesAndScores() {
		Start(0);
		LocalThrow(0.3f, -13.8f);
		Until(() => match.players[1].inThrow);
		// The scores are changed so the sync message has values other than the defaults to carry.
		match.gameType.score[0].points = 3;
		match.gameType.score[1].totalPoints = 5;
		string stones = Key(match.thrown.Select(s => (s.position, s.playerTag)));
		peer.StopServer();
		// A dropped peer brings up the disconnect panel and pauses the game.
		Until(() => MatchScene.ui.disconnect.gameObject.activeSelf && Time.timeScale == 0);
		peer.JoinRoom(room);
		Until(() => got.ContainsKey(T.GAME_SYNC));
		MGameSync sync = got[T.GAME_SYNC];
		// The side that stayed sends the sync in its own numbering: remote player 1 in a throw,
		// together with the scores and stones.
		Assert.Equal((1, 3, 5, true), (sync.activePlayerTag, sync.p1Score.points, sync.p2Score.totalPoints, sync.inThrow));
		Assert.Equal(stones, Key(sync.thrown.Select(d => (d.stonePosition, d.playerTag))));

		GGNetwork.instance.StopServer();
		Until(() => MatchScene.ui.disconnect.gameObject.activeSelf);
		GGNetwork.instance.JoinRoom(room);
		Until(() => !MatchScene.ui.disconnect.gameObject.activeSelf);
		// The local stones and scores are scrambled, and the sync is turned into the peer's
		// numbering. The local side must rebuild the saved stones and scores from it.
		match.thrown[0].transform.position = Vector3.zero;
		match.gameType.score = new CurlingGameType.Score[2];
		sync.activePlayerTag = 0;
		(sync.p1Score, sync.p2Score) = (sync.p2Score, sync.p1Score);
		sync.thrown.ForEach(d => d.playerTag = 1 - d.playerTag);
		sync.Send(peer);
		Until(() => match.gameType.score[0].points == 3);
		// One more frame runs before the rebuilt stone positions are read.
		EngineHost.RunFrame();
		Assert.Equal(stones, Key(match.thrown.Select(s => (s.position, s.playerTag))));
		Assert.Equal((5, 1, true), (match.gameType.score[1].totalPoints, match.gameType.activePlayerTag, match.players[1].inThrow));
	}

	[Fact]
	public void WhenTheCountdownEndsTheSideThatStayedWinsAndTheSideThatDroppedForfeits() {
		Start(0);
		peer.StopServer();
		// When the opponent drops, the disconnect countdown runs to zero and the local side wins.
		Until(() => match.isPaused);
		EngineHost.RunUntil(() => MatchScene.ui.rematchPanel.activeSelf, 2000);
		Assert.True(Said(@"\[DisconnectTimer\] 0:29.*0:00.*Opponent left! You win the match!.*Player Wins!"));
		Start(0);
		// When the local side drops, it forfeits.
		GGNetwork.instance.StopServer();
		EngineHost.RunUntil(() => MatchScene.ui.rematchPanel.activeSelf, 2000);
		Assert.True(Said(@"Disconnected! You forfeit the match!.*Rival Wins!"));
		// The two matches leave one win and one loss.
		Assert.Equal((1, 1), (Me.multiplayerWins, Me.multiplayerLoses));
	}

	// Both sides drop in one chain: old versions make the side that came back last forfeit, newer ones wait for the resync.
	[Theory]
	[InlineData(1, true)]
	[InlineData(3, false)]
	public void AChainOfDropsEndsInAForfeitOnlyForOldVersions(int version, bool forfeits) {
		Start(0, version);
		peer.StopServer();
		Until(() => match.isPaused);
		GGNetwork.instance.StopServer();
		peer.JoinRoom(room);
		// For 10 frames the peer is back while the local side is still out.
		EngineHost.RunUntil(() => false, 10);
		GGNetwork.instance.JoinRoom(room);
		Until(() => !MatchScene.ui.disconnect.gameObject.activeSelf);
		EngineHost.RunUntil(() => false, 300);
		Assert.Equal(forfeits, Said("You forfeit the match!"));
		Assert.Equal(forfeits, MatchScene.ui.rematchPanel.activeSelf);
	}

	[Fact]
	public void WithNoNetworkADropLosesAtOnce() {
		Start(0);
		// Offline, a drop ends the match at once with no countdown.
		GGSupportMenu.instance.networkConnected = false;
		GGNetwork.instance.StopServer();
		EngineHost.RunUntil(() => MatchScene.ui.rematchPanel.activeSelf, 200);
		Assert.Equal("Rival Wins!", MatchScene.ui.gameDone.winnerLabel.text);
		Assert.False(Said("DisconnectTimer"));
	}
}
