/*
 * Drives matches by stepping frames through EngineHost and giving the human player synthetic
 * touches. VsAi and PassAndPlay call Setup for seed and physics, load a scene and hand a throw
 * list to Play. Play steps frames until the rematch panel shows, and whenever a human is in its
 * throw it calls Turn with the next throw, preceded by Zoom on the chosen turn. OnlineRun sets the
 * shared aimFrames and zoomTurn before calling Play. ThrowLog, created by Play, reports each
 * stone's resting place.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

// Plays matches through the Match scene: the human turns are touches, as a finger would make them.
public static class MatchRun {
	/// <summary>
	/// aimFrames is how long Turn holds the aiming touch; zoomTurn is the 1-based human turn before
	/// which Play zooms, and 0 never matches.
	/// </summary>
	public static int aimFrames = 10, zoomTurn;
	/// <summary>
	/// Throws are separated by semicolons, each as target x, target z, spin; ParseThrows swaps the
	/// last two so the Vector3's y holds the spin.
	/// </summary>
	const string defaultThrows = "0,-14.1,0;0.5,-13.4,0.6;-0.4,-14.6,-0.5;0,-11.8,0;0.2,-18.3,0;-0.3,-14,0.4;0.6,-14.3,-0.3";

	public static int VsAi(string[] args) {
		Setup(args);
		CMatchParameters.InitParameters = CMatchParameters.CMatchParams.CreateDefault();
		// Without the --zoom flag this gives 0; with the flag it uses the option's number, or 2
		// when that does not parse.
		zoomTurn = Program.Flag(args, "--zoom") ? int.TryParse(Program.Option(args, "--zoom", ""), out int n) ? n : 2 : 0;
		EngineHost.LoadScene("Match");
		return Play(Program.Option(args, "--throws", defaultThrows)) ? 0 : 1;
	}

	public static int PassAndPlay(string[] args) {
		Setup(args);
		EngineHost.LoadScene("Main");
		EngineHost.RunFrame();
		EngineHost.Send("PassAndPlayButton", "OnClick");
		EngineHost.RunFrame();
		if (!Play(Program.Option(args, "--throws", defaultThrows)))
			return 1;
		EngineHost.Send("MenuButton", "OnClick");
		EngineHost.RunUntil(() => EngineHost.loadedScene == "Main", 5);
		Console.WriteLine("Back in the " + EngineHost.loadedScene + " scene");
		return 0;
	}

	static void Setup(string[] args) {
		string seed = Program.Option(args, "--seed", null);
		if (seed != null)
			UnityEngine.Random.InitState(int.Parse(seed));
		// Enum.Parse throws on an unknown name. The value must be set before the scene loads,
		// because MatchScene.Build copies it onto the stone prefab.
		MatchScene.physics = (CStone.PhysicsType)Enum.Parse(typeof(CStone.PhysicsType), Program.Option(args, "--physics", "SpinAndFrict"));
	}

	public static Vector3[] ParseThrows(string spec) {
		return Array.ConvertAll(spec.Split(';'), t => {
			float[] v = Array.ConvertAll(t.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
			// Example: "0.5,-13.4,0.6" becomes (0.5, 0.6, -13.4). Parsing uses the invariant
			// culture, so the decimal separator is a dot; a throw with fewer than three fields
			// throws IndexOutOfRangeException.
			return new Vector3(v[0], v[2], v[1]);
		});
	}

	// Runs the match until its result is shown (or until stop() says so); each human turn takes the next throw of the list.
	public static bool Play(string throws, Func<bool> stop = null, int maxFrames = 500000) {
		Vector3[] list = ParseThrows(throws);
		int turn = 0;
		for (int frame = 0; frame < maxFrames; frame++) {
			if (MatchScene.ui.rematchPanel.activeSelf || stop != null && stop())
				return true;
			// A GameObject made this way is destroyed on scene load, after which Unity's null
			// check fails, so a fresh logger is made after each load.
			if (!ThrowLog.instance)
				ThrowLog.instance = new GameObject("ThrowLog").AddComponent<ThrowLog>();
			CMatchController match = MatchScene.ui.match;
			// The cast yields null for AI or remote players in their throw, so only human turns
			// get touches.
			CHumanPlayer human = match == null ? null : match.players.Find(p => p.inThrow) as CHumanPlayer;
			if (human != null) {
				if (turn + 1 == zoomTurn)
					Zoom(list[turn % list.Length]);
				// The list wraps: with seven throws, the eighth human turn reuses the first. Turn
				// indices 2, 5 and 8 sweep. Turn runs its own frames, so maxFrames counts loop
				// passes rather than engine frames.
				Turn(human, list[turn % list.Length], turn % 3 == 2);
				turn++;
			}
			EngineHost.RunFrame();
		}
		return false;
	}

	public static void Frames(int n) {
		for (int i = 0; i < n; i++)
			EngineHost.RunFrame();
	}

	// Zooms in, touches the sheet so that the broom marker lands on the target, then goes back.
	static void Zoom(Vector3 target) {
		EngineHost.Send("ZoomButton", "OnClick");
		Frames(60);
		Transform cam = MatchScene.camera.transform;
		Vector3 at = cam.position;
		// The tap lands below the target's screen point by half the vertical DPI, at least 40
		// pixels: 160 DPI gives 80, and 60 DPI gives 40.
		Tap(MatchScene.camera.WorldToScreenPoint(new Vector3(target.x, 0, target.z)) - Vector3.up * Mathf.Max(GGScreenMetrics.instance.YDPI / 2, 40));
		Console.WriteLine("Zoomed camera at " + at + ", broom marker at " + MatchScene.ui.broomMarker.position);
		EngineHost.Send("BackButton", "OnClick");
		Console.WriteLine("Camera back at " + cam.position);
	}

	public static void Tap(Vector3 screen) {
		EngineHost.SetTouch(screen, true);
		Frames(2);
		EngineHost.SetTouch(screen, false);
		Frames(1);
	}

	// x, z: target on the sheet; y: spin (-1..1). Drags the spin thumb, presses on the sheet, releases, then sweeps if asked.
	public static void Turn(CHumanPlayer player, Vector3 target, bool sweep) {
		MatchUI ui = MatchScene.ui;
		CMatchParameters.CMatchParams mp = CMatchParameters.InitParameters;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} aims at ({1:0.00}, {2:0.00}) with spin {3:0.00}{4}",
			player.playerTag == 0 ? mp.player1Name : mp.player2Name, target.x, target.z, target.y, sweep ? " and sweeps" : ""));
		Vector3[] c = ui.spinSlider.container.worldCorners;
		// The thumb point runs from corner 1's x to corner 2's x at the container's vertical
		// middle. (spin + 1) / 2 maps spin -1 to the left end, 0 to the middle and 1 to the right
		// end; Mathf.Lerp clamps, so larger spins stop at the ends.
		Vector3 thumb = MatchScene.uiCamera.WorldToScreenPoint(new Vector3(Mathf.Lerp(c[1].x, c[2].x, (target.y + 1) / 2), (c[0].y + c[1].y) / 2, c[0].z));
		EngineHost.SetTouch(thumb, true);
		EngineHost.Send("SpinSlider", "OnPress", true);
		EngineHost.Send("SpinSlider", "OnDrag", Vector2.zero);
		Frames(2);
		EngineHost.SetTouch(thumb, false);
		Frames(2);
		// The arrow point comes from the sheet target within the player's distance range, and is
		// then projected to the screen through the main camera.
		Vector3 arrowPoint = ui.directionArrow.worldPositionToArrowPosition(new Vector3(target.x, 0, target.z), player.minWorldDistance, player.maxWorldDistance);
		Vector3 screen = MatchScene.camera.WorldToScreenPoint(arrowPoint);
		EngineHost.SetTouch(screen, true);
		Frames(aimFrames);
		EngineHost.SetTouch(screen, false);
		// A sweep waits 20 frames after the release, then holds the same point for 80 frames.
		Frames(sweep ? 20 : 1);
		if (sweep) {
			EngineHost.SetTouch(screen, true);
			Frames(80);
			EngineHost.SetTouch(screen, false);
		}
	}
}

// Prints where each thrown stone comes to rest, right after the physics step that stops it (before the match reacts).
public class ThrowLog : MonoBehaviour {
	public static ThrowLog instance;
	/// <summary>
	/// watched is the stone being tracked and reported is the last one printed, so each stone is
	/// printed once.
	/// </summary>
	CStone watched, reported;
	float cameraZ, sweepersZ;
	int hits, outs;

	int Count(Predicate<CStone> p) => MatchScene.ui.match.thrown.FindAll(p).Count;

	IEnumerator Start() {
		while (true) {
			yield return new WaitForFixedUpdate();
			CStone moving = MatchScene.ui.match == null ? null : MatchScene.ui.match.currentThrownStone;
			if (moving == null || moving == reported)
				continue;
			if (moving != watched) {
				watched = moving;
				// The MaxValue resets let the first Min take real positions. The hit and out
				// counts are baselines, so the report shows only what this throw changed.
				cameraZ = sweepersZ = float.MaxValue;
				hits = Count(s => s.isHit);
				outs = Count(s => !s.isInGame);
			}
			cameraZ = Mathf.Min(cameraZ, MatchScene.camera.transform.position.z);
			sweepersZ = Mathf.Min(sweepersZ, MatchScene.ui.sweepers[0].transform.position.z);
			// Waits until every in-game stone is still, so the collisions this throw caused have
			// settled before the report.
			if (Count(s => s.isInGame && !s.isStill) > 0)
				continue;
			reported = moving;
			Vector3 p = moving.position;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  stone rests at ({0:0.00}, {1:0.00}){2}; camera followed it to z={3:0.0}, sweepers to z={4:0.0}; stones hit: {5}, out of play: {6}",
				p.x, p.z, moving.isInGame ? (CCourt.IsInHouse(p) ? " in the house" : "") : " out of play", cameraZ, sweepersZ, Count(s => s.isHit) - hits, Count(s => !s.isInGame) - outs));
		}
	}
}
