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
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	static int Int(string[] args, string name, int fallback) {
		return int.Parse(Program.Option(args, name, fallback.ToString()));
	}

	static float Float(string[] args, string name, float fallback) {
		return float.Parse(Program.Option(args, name, fallback.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
	}

	static void Report(string when) {
		GGPlayerSettings.PlayerModel m = GGPlayerSettings.instance.Model;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: coins {1}, Elo {2:0.0}, wins {3}, losses {4}, level {5}", when, m.coins, m.eloRating, m.multiplayerWins, m.multiplayerLoses, GGPlayerSettings.instance.Level()));
	}

	public static int Online(string[] args) {
		GGNetwork.port = Int(args, "--port", GGNetwork.port);
		if (Program.Option(args, "--seed", null) != null)
			UnityEngine.Random.InitState(Int(args, "--seed", 0));
		CMatchParameters.CMatchParams p = CMatchParameters.CMatchParams.CreateDefault();
		p.gameMode = MatchType.GameModeMultiplayer;
		p.activePlayerTag = Int(args, "--tag", 0);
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
		int idleTurn = Int(args, "--idle-turn", -1), turns = 0, dialogFrames = 0;
		float speed = Float(args, "--speed", 10);
		var events = new SortedList<int, Action>();
		void At(string name, Action a) { int f = Int(args, name, -1); if (f >= 0) events[f] = a; }
		At("--drop-at", () => {
			Console.WriteLine("[host] frame " + Time.frameCount + ": " + (Program.Flag(args, "--offline") ? "network off, " : "") + "connection dropped");
			if (Program.Flag(args, "--offline"))
				GGSupportMenu.instance.networkConnected = false;
			MatchScene.ui.OnStopServer();
		});
		if (!Program.Flag(args, "--stay-away"))
			At("--back-at", () => { Console.WriteLine("[host] frame " + Time.frameCount + ": reconnecting"); MatchScene.ui.OnStartServer(); });
		At("--pause-at", () => { Console.WriteLine("[host] frame " + Time.frameCount + ": application paused"); EngineHost.PauseApplication(true); });
		At("--resume-at", () => { Console.WriteLine("[host] frame " + Time.frameCount + ": application resumed"); EngineHost.PauseApplication(false); });

		Report("Player before the match");
		GGNetwork net = GGNetwork.instance;
		net.JoinRoom(m.supportRoomNameGUID);
		while (net.ConnectedPlayers() < 1)
			Thread.Sleep(10);
		Console.WriteLine("[host] opponent found in room " + m.supportRoomNameGUID);
		ScreenNavigation.instance.LoadMatch(p);
		Stopwatch clock = Stopwatch.StartNew();
		bool wasInThrow = false;
		Func<bool> tick = () => {
			while (clock.Elapsed.TotalSeconds * speed < Time.unscaledTime)
				Thread.Sleep(1);
			while (events.Count > 0 && events.Keys[0] <= Time.frameCount) {
				events.Values[0]();
				events.RemoveAt(0);
			}
			if (UIDialog.instance != null && UIDialog.instance.gameObject.activeSelf && ++dialogFrames > 50)
				EngineHost.Send("UIDialog", "OnOK");
			CMatchController match = MatchScene.ui.match;
			bool inThrow = match != null && match.players.Count > 0 && match.players[0].inThrow;
			if (inThrow && !wasInThrow) {
				turns++;
				if (preset != null)
					MatchScene.ui.OnPresetMessage(preset);
				preset = null;
			}
			wasInThrow = inThrow;
			return turns == idleTurn;
		};
		if (!MatchRun.Play(throws, tick))
			return 1;
		while (!MatchScene.ui.rematchPanel.activeSelf) {
			EngineHost.RunFrame();
			tick();
		}
		CMatchController done = MatchScene.ui.match;
		Report("Player saved after the match");
		EngineHost.RunFrame();
		bool yes = Program.Option(args, "--rematch", "no") == "yes" && MatchScene.ui.rematchButton.activeSelf;
		Console.WriteLine("[host] rematch: " + (yes ? "yes" : "no"));
		EngineHost.Send(yes ? "RematchButton" : "MenuButton", "OnClick");
		for (int n = 0; n < 100000; n++) {
			if (EngineHost.loadedScene == "Main" || done.HasOpponentDeclinedRematch())
				break;
			CMatchController next = MatchScene.ui.match;
			if (next != done && next != null && next.players.Exists(pl => pl.inThrow)) {
				Console.WriteLine("[host] the rematch has begun");
				break;
			}
			EngineHost.RunFrame();
			tick();
		}
		GGNetwork.instance.StopServer();
		return 0;
	}
}
