/*
 * Runs the network relay, or one player's side of an online match. Online builds multiplayer match
 * parameters from options, joins a room, waits for an opponent and installs a Host that survives
 * scene loads. It then plays through MatchRun.Play with a tick callback that counts this side's
 * turns, sends a preset message, and logs the opponent's visible actions and the board. Host paces
 * frames against a wall clock, fires actions scheduled for given frames and confirms a dialog left
 * open. After the result, the run reports the saved player stats, answers the rematch and stops
 * the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

// Runs the relay stand-in, or one side of an online match through it: human turns are touches (MatchRun.Turn).
public static class OnlineRun {
	public static int Relay(string[] args) {
		GGRelayServer.Start(Int(args, "--port", GGNetwork.port));
		// Blocks this thread indefinitely, keeping the process alive while the relay runs.
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	static int Int(string[] args, string name, int fallback) {
		return int.Parse(Program.Option(args, name, fallback.ToString()));
	}

	static float Float(string[] args, string name, float fallback) {
		// The fallback is written and read back with the invariant culture, so a default such as
		// 0.5 parses in any locale.
		return float.Parse(Program.Option(args, name, fallback.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
	}

	static void Report(string when) {
		GGPlayerSettings.PlayerModel m = GGPlayerSettings.instance.Model;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: coins {1}, Elo {2:0.0}, wins {3}, losses {4}, level {5}", when, m.coins, m.eloRating, m.multiplayerWins, m.multiplayerLoses, GGPlayerSettings.instance.Level()));
	}

	// Keeps the frames at most `speed` times faster than real time (so both sides' clocks agree), runs the timed options and answers dialogs.
	class Host : MonoBehaviour {
		/// <summary>
		/// The allowed ratio of game time to real time: with 10, one real second may cover up to
		/// ten seconds of unscaled game time.
		/// </summary>
		public static float speed;
		/// <summary>
		/// Actions are keyed by frame number in ascending order, one per frame, since assigning the
		/// same frame again replaces the earlier action.
		/// </summary>
		public static SortedList<int, Action> events = new SortedList<int, Action>();
		Stopwatch clock = Stopwatch.StartNew();
		int dialogFrames;

		void Update() {
			// Sleeps in 1 ms steps while game time is ahead: at unscaledTime 5 s and speed 10, it
			// waits until 0.5 s of real time have passed.
			while (clock.Elapsed.TotalSeconds * speed < Time.unscaledTime)
				Thread.Sleep(1);
			// Runs every action due by this frame, earliest first, removing each before it runs;
			// actions for frames already past fire on the next Update.
			while (events.Count > 0 && events.Keys[0] <= Time.frameCount) {
				Action a = events.Values[0];
				events.RemoveAt(0);
				a();
			}
			// dialogFrames counts frames with the dialog on top and is never reset, so after 50
			// such frames in total, any later dialog is confirmed at once.
			if (NavigationManager.instance.top == UIDialog.instance.gameObject && ++dialogFrames > 50)
				EngineHost.Send("UIDialog", "OnOK");
		}
	}

	static string F(string f, Vector3 v) {
		return string.Format(CultureInfo.InvariantCulture, f, v.x, v.z);
	}

	// What this screen shows of the opponent's turn.
	static string Seen(MatchUI ui) {
		string s = "";
		// players[1] is read as the opponent; nothing is added unless that player is in its throw.
		if (ui.match.players[1].inThrow) {
			s = F("opponent's arrow points at ({0:0.0}, {1:0.0})", ui.directionArrow.pointingTo);
			// The spin arrow counts as shown when the ArrowHead child made by MatchScene.Arrow has
			// its renderer enabled.
			if (ui.spinArrow.transform.Find("ArrowHead").GetComponent<Renderer>().enabled)
				s += F(", spin arrow at ({0:0.0}, {1:0.0})", ui.spinArrow.pointingTo);
			if (ui.broomMarker.gameObject.activeSelf)
				s += F(", broom marker at ({0:0.0}, {1:0.0})", ui.broomMarker.position);
		}
		if (ui.match.gameType.activePlayerTag == 1 && ui.sweepers[0].GetComponent<Animator>().GetBool("broom"))
			s += "opponent's sweepers sweep";
		return s;
	}

	// The stones and scores on this screen; "mine" are this side's.
	static string Board(CMatchController m) {
		CurlingGameType.Score[] sc = m.gameType.score;
		string s = string.Format("board: points {0} - {1}, sets {2} - {3}, stones", sc[0].points, sc[1].points, sc[0].setsPoints, sc[1].setsPoints);
		foreach (CStone st in m.thrown)
			if (st.isInGame)
				s += F(st.playerTag == 0 ? " mine ({0:0.00}, {1:0.00})" : " theirs ({0:0.00}, {1:0.00})", st.position);
		return s;
	}

	public static int Online(string[] args) {
		GGNetwork.port = Int(args, "--port", GGNetwork.port);
		if (Program.Option(args, "--seed", null) != null)
			UnityEngine.Random.InitState(Int(args, "--seed", 0));
		CMatchParameters.CMatchParams p = CMatchParameters.CMatchParams.CreateDefault();
		p.gameMode = MatchType.GameModeMultiplayer;
		p.activePlayerTag = Int(args, "--tag", 0);
		// One value sets both this side's match name and the saved player name.
		p.player1Name = GGPlayerSettings.instance.Model.name = Program.Option(args, "--name", p.player1Name);
		p.player2Name = Program.Option(args, "--opp-name", "Opponent");
		CMatchParameters.CMultiplayerParams m = p.multiplayerParams;
		m.roomType = Enum.Parse<MultiplayerRooms.RoomType>(Program.Option(args, "--room-type", "Club"));
		m.supportRoomNameGUID = Program.Option(args, "--room", "room1");
		m.multiplayerVersion = Int(args, "--version", 3);
		m.opponentCoins = Int(args, "--opp-coins", 500);
		m.eloRank = Float(args, "--opp-elo", 1000);
		m.opponentLevel = Int(args, "--opp-level", 1);
		m.opponentStoneMass = Float(args, "--opp-mass", 0);
		string throws = Program.Option(args, "--throws", "0,-14.1,0;0.5,-13.4,0.6;-0.4,-14.6,-0.5;0.2,-12.5,0");
		string preset = Program.Option(args, "--preset", null);
		// An idleTurn of -1 never equals turns, which only grows from 0. With 3, tick reports stop
		// on the rising edge of this side's third turn, before Play gives it touches, so that turn
		// goes unplayed.
		int idleTurn = Int(args, "--idle-turn", -1), turns = 0;
		Host.speed = Float(args, "--speed", 10);
		// Schedules an action at the frame given by the option; a missing or negative value
		// schedules nothing.
		void At(string name, string what, Action a) {
			int f = Int(args, name, -1);
			if (f >= 0)
				Host.events[f] = () => { Console.WriteLine("[host] frame " + f + ": " + what); a(); };
		}
		bool offline = Program.Flag(args, "--offline");
		// With --offline, the network flag is cleared as well as the server stopped; otherwise the
		// flag stays set.
		At("--drop-at", offline ? "network off, connection dropped" : "connection dropped", () => {
			GGSupportMenu.instance.networkConnected = !offline;
			MatchScene.ui.OnStopServer();
		});
		if (!Program.Flag(args, "--stay-away"))
			At("--back-at", "reconnecting", () => MatchScene.ui.OnStartServer());
		At("--pause-at", "application paused", () => EngineHost.PauseApplication(true));
		At("--resume-at", "application resumed", () => EngineHost.PauseApplication(false));

		Report("Player before the match");
		GGNetwork net = GGNetwork.instance;
		net.JoinRoom(m.supportRoomNameGUID);
		// Polls every 10 ms, with no time limit, until another player is in the room.
		while (net.ConnectedPlayers() < 1)
			Thread.Sleep(10);
		Console.WriteLine("[host] opponent found in room " + m.supportRoomNameGUID);
		// DontDestroyOnLoad keeps Host running across the match load and any later scene change.
		UnityEngine.Object.DontDestroyOnLoad(new GameObject("OnlineHost").AddComponent<Host>());
		ScreenNavigation.instance.LoadMatch(p);
		bool wasInThrow = false, wasAny = false;
		string seen = "";
		MatchRun.aimFrames = 60;
		MatchRun.zoomTurn = 1;
		Func<bool> tick = () => {
			CMatchController match = MatchScene.ui.match;
			// players[0] is this side; the rising edge of its inThrow counts a turn and sends the
			// preset message once.
			bool inThrow = match != null && match.players.Count > 0 && match.players[0].inThrow;
			if (inThrow && !wasInThrow) {
				turns++;
				if (preset != null)
					MatchScene.ui.OnPresetMessage(preset);
				preset = null;
			}
			// Checked every 25 frames and printed only when the text changes. An empty text is
			// stored but not printed, so the same text coming back later prints again.
			if (match != null && match.players.Count > 1 && Time.frameCount % 25 == 0 && Seen(MatchScene.ui) != seen) {
				seen = Seen(MatchScene.ui);
				if (seen != "")
					Console.WriteLine("[screen] " + seen);
			}
			wasInThrow = inThrow;
			bool any = match != null && match.players.Exists(pl => pl.inThrow);
			// The board prints when some player starts a throw after none was throwing.
			if (any && !wasAny)
				Console.WriteLine("[screen] " + Board(match));
			wasAny = any;
			return turns == idleTurn;
		};
		if (!MatchRun.Play(throws, tick))
			return 1;
		// Play may have stopped early at the idle turn, so frames keep running, still ticking,
		// until the result shows.
		while (!MatchScene.ui.rematchPanel.activeSelf) {
			EngineHost.RunFrame();
			tick();
		}
		// The finished controller is kept so that a new one can be recognised as the rematch.
		CMatchController done = MatchScene.ui.match;
		Report("Player saved after the match");
		EngineHost.RunFrame();
		// A rematch is asked for only with --rematch yes and the rematch button active.
		bool yes = Program.Option(args, "--rematch", "no") == "yes" && MatchScene.ui.rematchButton.activeSelf;
		Console.WriteLine("[host] rematch: " + (yes ? "yes" : "no"));
		EngineHost.Send(yes ? "RematchButton" : "MenuButton", "OnClick");
		// Runs for up to 100000 frames. It stops on a return to the Main scene, on the opponent
		// declining, or once a different match exists and the waiting message is hidden.
		for (int n = 0; n < 100000; n++) {
			if (EngineHost.loadedScene == "Main" || done.HasOpponentDeclinedRematch())
				break;
			CMatchController next = MatchScene.ui.match;
			if (next != done && next != null && !MatchScene.ui.waitingForOpponentToStartMessage.activeSelf) {
				Console.WriteLine("[host] the rematch has begun; " + (CMatchParameters.InitParameters.activePlayerTag == 0 ? "this side" : "the opponent") + " starts");
				break;
			}
			EngineHost.RunFrame();
			tick();
		}
		GGNetwork.instance.StopServer();
		return 0;
	}
}
