/*
 * Reuses a MatchTests instance for the match setup, `Start`, `Place` and `Said`, and checks the
 * marker tutorial, the broom marker when zoomed, cleanup of fountain splashes, and stones that go
 * into the sea. `Turn` lets the opening text finish and plays stones until it is the human's turn.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SceneryTests : IDisposable {
	/// <summary>
	/// Creating the instance runs MatchTests' constructor, which resets the host, makes a fresh
	/// save folder and redirects the log.
	/// </summary>
	readonly MatchTests m = new MatchTests();
	MatchUI ui;
	CHumanPlayer human;

	public void Dispose() => m.Dispose();

	void Turn() {
		m.Start(false);
		ui = MatchScene.ui;
		human = (CHumanPlayer)m.match.players[0];
		// The game is played until the human player is in a throw.
		Assert.True(MatchRun.Play("0,-14.1,0", () => human.inThrow));
	}

	[Fact]
	public void MarkerTutorialRunsOnceFromTheThirdStoneAndIsSaved() {
		Turn();
		GameObject hand = ui.handPointer.gameObject, zoom = ui.zoomInButton.gameObject;
		// Across three of the human's turns, the zoom button shows at the start of each and hides
		// after the throw. The hand pointer shows on the second turn only.
		for (int turn = 1; turn <= 3; turn++) {
			if (turn > 1)
				Assert.True(MatchRun.Play("0,-14.1,0", () => human.inThrow));
			Assert.True(zoom.activeSelf);
			Assert.Equal(turn == 2, hand.activeSelf);
			if (turn == 2) {
				EngineHost.Send("ZoomButton", "OnClick");
				MatchRun.Frames(30);
				Assert.True(m.Said(@"\[HandText\] Put Marker") && hand.activeSelf);
				Assert.False(m.Said("Marker helps"));
				// A tap while zoomed places the marker, shows the help bubble and hides the hand.
				MatchRun.Tap(new Vector3(640, 300, 0));
				Assert.True(m.Said(@"\[BubbleText\] Marker helps yout to aim!"));
				Assert.False(hand.activeSelf);
				EngineHost.Send("BackButton", "OnClick");
			}
			MatchRun.Turn(human, new Vector3(0, 0, -14.1f), false);
			Assert.False(zoom.activeSelf);
		}
		// The tutorial count is written to the player save file.
		Assert.Matches("\"markTutorialShownTimes\":[1-9]", File.ReadAllText(Path.Combine(EngineHost.persistentDataPath, "player.json")));
	}

	[Fact]
	public void ZoomedTouchPutsTheBroomMarkerUnderTheFingerUntilTheThrow() {
		Turn();
		Transform cam = MatchScene.camera.transform, marker = ui.broomMarker;
		EngineHost.Send("ZoomButton", "OnClick");
		// 80 frames let the camera finish moving to the zoom-in position.
		MatchRun.Frames(80);
		Assert.InRange(Vector3.Distance(cam.position, ui.zoomInButton.zoomInPos.position), 0, 0.01f);
		var target = new Vector3(0.5f, 0, -13.4f);
		// The tap is made below the target by half the vertical DPI, at least 40 pixels, so the
		// marker lands at the target above the finger.
		MatchRun.Tap(MatchScene.camera.WorldToScreenPoint(target) - Vector3.up * Mathf.Max(GGScreenMetrics.instance.YDPI / 2, 40));
		Assert.True(marker.gameObject.activeSelf);
		Assert.InRange(Vector3.Distance(marker.position, target), 0, 0.01f);
		EngineHost.Send("BackButton", "OnClick");
		MatchRun.Frames(1);
		// The marker stays after leaving the zoom and disappears with the throw.
		Assert.True(marker.gameObject.activeSelf && human.inThrow);
		MatchRun.Turn(human, target, false);
		Assert.False(marker.gameObject.activeSelf);
	}

	/// <summary>
	/// Counts live instances: Awake adds one and OnDestroy removes one.
	/// </summary>
	class Live : MonoBehaviour {
		internal static int count;
		void Awake() => count++;
		void OnDestroy() => count--;
	}

	[Fact]
	public void FountainSplashesAreDestroyedOnceTheirParticlesAreDone() {
		m.Start();
		UnityEngine.Object.FindObjectOfType<FountainEffect>().splashPrefab.AddComponent<Live>();
		Live.count = 0;
		MatchRun.Frames(1000);
		// After 1000 frames, at most three splashes may still exist.
		Assert.InRange(Live.count, 0, 3);
	}

	[Fact]
	public void StonePastTheBackLineSplashesIntoTheSeaAndIsOutOfPlayOnLeavingIt() {
		m.Start();
		CStone s = m.Place(0, 0, CCourt.halphLengthToCenter);
		// The aim at z -19.5 lies past the playing area at the far end.
		s.ThrowBallToPosition(new Vector3(0, 0, -19.5f), 0);
		EngineHost.RunUntil(() => m.Said("Splash at"), 300);
		// The splash comes while the stone is still in play, beyond the far playing limit.
		Assert.True(s.isInGame && s.position.z < -CCourt.halphLengthToMaxPlay);
		EngineHost.RunUntil(() => !s.isInGame, 100);
		Assert.False(s.isInGame || s.gameObject.activeSelf);
		// After it leaves play, the stone is inactive and has sunk below the sheet.
		Assert.InRange(s.position.y, -1, -0.55f);
	}
}
