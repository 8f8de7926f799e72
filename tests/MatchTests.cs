/*
 * Drives the curling Match scene through the engine host and checks how ends are scored, the free
 * guard zone, how sets and the match end, how the AI chooses shots, how stones move under each
 * physics model, the spin force search, and touch input for human throws. The constructor resets
 * the host, gives each test a fresh save folder, fixes the physics model and the random seed, and
 * redirects console output into `log`. Most checks read that log through `Said`, which matches
 * lines such as "[CenterText] 2 - 0". `Start` loads the scene and takes its controller. The
 * helpers `Place`, `ScoreEnd`, `KnockedOutStoneReturns`, `Ai` and `Throw` build boards directly,
 * so they can be called without playing throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test class in the "engine" collection drives the same static engine host, and xUnit does
/// not run tests in one collection in parallel.
/// </summary>
[Collection("engine")]
public class MatchTests : IDisposable {
	/// <summary>
	/// The real console writer is kept so that Dispose can put it back after the test.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// This is internal so that SceneryTests can reuse this setup through its own MatchTests
	/// instance.
	/// </summary>
	internal CMatchController match;

	public MatchTests() {
		EngineHost.Reset();
		// Each test gets its own folder under the temp path, so a save written by one test cannot
		// change what the next test finds.
		EngineHost.persistentDataPath = Path.Combine(Path.GetTempPath(), "match-" + Guid.NewGuid().ToString("N"));
		Program.RegisterScenes();
		MatchScene.physics = CStone.PhysicsType.SpinAndFrict;
		// A fixed seed makes the AI's random choices and spreads repeat on every run.
		UnityEngine.Random.InitState(7);
		Console.SetOut(log);
	}

	public void Dispose() {
		Console.SetOut(console);
	}

	// hold: the opening text never ends, so the rules are driven by hand.
	internal void Start(bool hold = true) {
		// Default parameters are set again on each call, so changes made by an earlier Start or
		// test are dropped.
		CMatchParameters.InitParameters = CMatchParameters.CMatchParams.CreateDefault();
		EngineHost.LoadScene("Match");
		// A huge textTime keeps the opening text on screen, so the match never gets to a turn by
		// itself.
		if (hold)
			MatchScene.ui.textTime = 1e6f;
		// One frame lets the scene create its match controller before it is read.
		EngineHost.RunFrame();
		match = MatchScene.ui.match;
	}

	/// <summary>
	/// Creates a stone from the player's prefab and places it just above the sheet. ScoreEnd's fill
	/// loop depends on every placed stone being counted in match.thrown, because that loop only
	/// stops when the count reaches 12.
	/// </summary>
	internal CStone Place(int tag, float x, float z) {
		CStone s = match.players[tag].CreateStone(match.stonePrefab);
		s.ResetPositionTo(new Vector3(x, 0.1f, z));
		return s;
	}

	/// <summary>
	/// With Singleline, '.' also matches line breaks, so a single pattern can check that several
	/// messages appeared in order across many log lines.
	/// </summary>
	internal bool Said(string pattern) => Regex.IsMatch(log.ToString(), pattern, RegexOptions.Singleline);

	[Fact]
	public void FirstEndAgainstAiIsScoredFromWhereTheStonesRestAndTheScorerBeginsTheNext() {
		// Without hold, the opening text ends, and the AI and human turns follow by themselves
		// while MatchRun.Play supplies the human's throws.
		Start(false);
		Assert.True(MatchRun.Play("0,-14.1,0;0.4,-13.6,0.5;-0.3,-14.4,-0.5", () => Said(@"\[CenterText\] \d+ - \d+")));
		// The expected score is recomputed from the board: in-play stones inside the house, sorted
		// nearest first. For example, if the nearest three belong to players 0, 0 and 1, then
		// player 0 leads with 2 points.
		var house = match.thrown.Where(s => s.isInGame && CCourt.IsInHouse(s.position)).OrderBy(s => CCourt.DistanceToCenter(s.position)).ToList();
		int leader = house[0].playerTag, points = house.TakeWhile(s => s.playerTag == leader).Count();
		// A full end is 12 thrown stones.
		Assert.Equal(12, match.thrown.Count);
		Assert.Equal(points, match.gameType.score[leader].points);
		Assert.Equal(0, match.gameType.score[1 - leader].points);
		Assert.True(Said(leader == 0 ? $"CenterText\\] {points} - 0" : $"CenterText\\] 0 - {points}"));
		Assert.True(Said(@"\[CenterText\] 1 set, 8 points to win set!.*Your Turn!.*Computer's Turn!.*Throw "));
		// The next end begins when someone is in a throw. The player who scored throws first, and
		// the new end's list holds only the stone in hand.
		Assert.True(MatchRun.Play("0,-14.1,0", () => match.players.Exists(p => p.inThrow)));
		Assert.True(match.players[leader].inThrow);
		Assert.Single(match.thrown);
	}

	[Fact]
	public void PassAndPlayButtonStartsTwoHumansWhoPlayTheFirstEnd() {
		EngineHost.LoadScene("Main");
		EngineHost.RunFrame();
		// The match starts from the main menu's pass-and-play button rather than through Start.
		EngineHost.Send("PassAndPlayButton", "OnClick");
		EngineHost.RunFrame();
		Assert.Equal("Match", EngineHost.loadedScene);
		match = MatchScene.ui.match;
		Assert.All(match.players, p => Assert.IsType<CHumanPlayer>(p));
		Assert.True(MatchRun.Play("0,-14,0;0.5,-13.5,-0.4", () => Said(@"\[CenterText\] \d+ - \d+")));
		Assert.Equal(12, match.thrown.Count);
		Assert.True(Said(@"\[P1Name\] Player 1") && Said(@"\[P2Name\] Player 2"));
		Assert.True(Said(@"\[CenterText\] Player 1's Turn!.*\[CenterText\] Player 2's Turn!"));
		// Neither player is the computer, so no AI or "Your Turn" wording should appear.
		Assert.False(Said("Computer|Your Turn"));
	}

	/// <summary>
	/// Scores one end without throwing any stones. It starts a round and places the given stones on
	/// the line through the house centre at the given x. It pads the end to 12 stones, alternating
	/// tags at z -5, far from the house. It then finishes the end through OnThrowFinished on the
	/// last stone and returns the points each side gained.
	/// </summary>
	int[] ScoreEnd(params (int tag, float x)[] stones) {
		match.StartRound();
		var score = match.gameType.score;
		int[] before = { score[0].points, score[1].points };
		CStone last = null;
		foreach (var s in stones)
			last = Place(s.tag, s.x, -CCourt.halphLengthToCenter);
		while (match.thrown.Count < 12)
			last = Place(match.thrown.Count % 2, 0, -5);
		match.gameType.OnThrowFinished(last);
		return new[] { score[0].points - before[0], score[1].points - before[1] };
	}

	[Fact]
	public void EndScoresTheLeadersStonesInsideTheOpponentsBest() {
		Start();
		// Player 0's stones at 0.2 and 0.6 are nearer than player 1's best at 0.9, so player 0
		// scores 2. The stone at 1.2 lies beyond the opponent's best and does not count.
		Assert.Equal(new[] { 2, 0 }, ScoreEnd((0, 0.2f), (0, 0.6f), (1, 0.9f), (0, 1.2f)));
		Assert.True(Said(@"\[CenterText\] 2 - 0"));
		// Stones at x 0.5 and -0.5 are the same distance from the centre, so the tie scores
		// nothing.
		Assert.Equal(new[] { 0, 0 }, ScoreEnd((0, 0.5f), (1, -0.5f)));
		Assert.Equal(new[] { 0, 0 }, ScoreEnd());
		// Player 1's stones at 0.4 and 1.6 both beat player 0's 1.7, so player 1 scores 2, and the
		// label then shows 2 for each side.
		Assert.Equal(new[] { 0, 2 }, ScoreEnd((1, 0.4f), (1, 1.6f), (0, 1.7f)));
		Assert.True(Said(@"\[CenterText\] 2 - 2"));
		Assert.Equal("2", MatchScene.ui.scores[1].text);
	}

	/// <summary>
	/// Fakes a take-out: it starts a throw for `tag`, takes the target out of play and moves it off
	/// the sheet, then finishes the throw. Exactly one of the two stones must stay in play: either
	/// the rule restores the target and removes the shot, or it does not. The method returns true
	/// only if the target is back, active and at its old position.
	/// </summary>
	bool KnockedOutStoneReturns(CStone target, int tag) {
		match.StartThrow(tag);
		CStone shot = match.players[tag].stone;
		Vector3 was = target.position;
		target.RemoveFromPlay();
		target.transform.position = new Vector3(2, 0, -20);
		match.gameType.OnThrowFinished(shot);
		Assert.Equal(target.isInGame, !shot.isInGame);
		return target.isInGame && target.gameObject.activeSelf && target.position == was;
	}

	[Fact]
	public void FreeGuardZoneReturnsAGuardKnockedOutByOneOfTheFirstFourStones() {
		Start();
		// A guard at z -11 lies in front of the house.
		CStone guard = Place(1, 0.2f, -11);
		Assert.True(KnockedOutStoneReturns(guard, 0));
		Assert.True(Said("Free guard zone rule"));
		CStone inHouse = Place(1, 0, -CCourt.halphLengthToCenter);
		// A stone in the house is not protected, so knocking it out leaves it out.
		Assert.False(KnockedOutStoneReturns(inHouse, 0));
		Assert.Equal(4, match.thrown.Count);
		// With four stones already thrown, knocking the same guard out again leaves it out of
		// play.
		Assert.False(KnockedOutStoneReturns(guard, 1));
	}

	[Fact]
	public void SetEndsAtItsPointsAndTheMatchAfterItsSetsThenBackToMenu() {
		Start();
		// A short textTime lets the score and set texts pass within the frames run below.
		MatchScene.ui.textTime = 0.05f;
		var g = match.gameType;
		g.numPointsToWin = 2;
		g.numLegsInMatch = 2;
		// Starting one point short means the single scoring stone placed next wins the set.
		g.score[0].points = 1;
		ScoreEnd((0, 0.2f));
		MatchRun.Frames(20);
		Assert.True(Said(@"\[CenterText\] 2 - 0.*\[CenterText\] Sets: 1 - 0.*2 sets, 2 points to win set!.*Your Turn!"));
		// Winning the set resets points to 0 and adds to setsPoints, and the next set opens with
		// player 0 in a throw.
		Assert.Equal(0, g.score[0].points);
		Assert.Equal(1, g.score[0].setsPoints);
		Assert.True(match.players[0].inThrow);
		Assert.False(MatchScene.ui.rematchPanel.activeSelf);
		// The turn that the new set gave player 0 is cleared before the next end is scored by
		// hand.
		match.players[0].ClearThrow();
		g.score[1].points = 1;
		ScoreEnd((1, 0.3f));
		MatchRun.Frames(20);
		Assert.True(Said(@"Sets: 1 - 1"));
		match.players[1].ClearThrow();
		// Stopping player 1's coroutines stops its own turn from acting during the hand-built end.
		match.players[1].StopAllCoroutines();
		g.score[0].points = 1;
		// Player 0's stone at 0.1 beats player 1's at 0.2, which brings the sets to 2 - 1 and
		// shows the winner and final points.
		ScoreEnd((0, 0.1f), (1, 0.2f));
		MatchRun.Frames(10);
		Assert.True(Said(@"Sets: 2 - 1.*\[WinnerText\] Player Wins!.*\[GameDoneInfo\] Points 2 - 1"));
		MatchRun.Frames(200);
		Assert.True(MatchScene.ui.rematchPanel.activeSelf);
		EngineHost.Send("MenuButton", "OnClick");
		Assert.Equal("Main", EngineHost.loadedScene);
	}

	(string, CStone.ThrowData) Ai(float guardChance, float takeOutChance, params (int tag, float x, float z)[] stones) {
		// Sets the AI's chances for a guard or take-out, places the given stones, and starts
		// player 1's throw. The log length is saved first, so only messages from this throw are
		// searched. The method returns the shot message that appeared and the thrown stone's
		// ThrowData.
		match.StartRound();
		var ai = ((CAiPlayer)match.players[1]).ai;
		ai.firstShotGuardChance = guardChance;
		ai.takeOutChance = takeOutChance;
		foreach (var s in stones)
			Place(s.tag, s.x, s.z);
		int from = log.GetStringBuilder().Length;
		match.StartThrow(1);
		CStone stone = match.players[1].stone;
		MatchRun.Frames(40);
		return (Regex.Match(log.ToString().Substring(from), "Throw House Stone|Throw Guard Stone|Take Out").Value, stone.lastThrow);
	}

	[Fact]
	public void AiChoosesGuardTakeOutOrHouseFromWhereTheStonesLie() {
		// With five games won set before Start, the AI plays as "Pro".
		GGPlayerSettings.instance.Model.gamesWon = 5;
		Start();
		var ai = ((CAiPlayer)match.players[1]).ai;
		float guard = ai.firstShotGuardChance, takeOut = ai.takeOutChance;
		GaussParams housex = ai.housex;
		// The AI tuning changed below is restored in finally, so even a failed assertion leaves it
		// as it was found.
		try {
			float c = -CCourt.halphLengthToCenter;
			// A guard chance of 100 forces a guard, which stops between the front edge of the
			// house and z -7.
			var (said, t) = Ai(100, 0);
			Assert.Equal("Throw Guard Stone", said);
			Assert.InRange(t.finalPosWithoutSpin.z, c + CCourt.houseRadius, -7);
			Assert.Equal("Pro", ai.name);
			(said, t) = Ai(0, 0);
			Assert.Equal("Throw House Stone", said);
			// For a house shot, finalPosWithoutSpin minus spinDisplacement must land in the house.
			Assert.True(CCourt.IsInHouse(t.finalPosWithoutSpin - Vector3.right * t.spinDisplacement));
			(said, t) = Ai(0, 100, (0, 0.1f, c));
			Assert.Equal("Take Out", said);
			Assert.True(t.finalPosWithoutSpin.z < c && t.spinDisplacement == 0);
			Assert.Equal("Throw House Stone", Ai(0, 0, (0, 0.1f, c)).Item1);
			(said, t) = Ai(0, 0, (1, 0.1f, c));
			Assert.Equal("Throw Guard Stone", said);
			Assert.InRange(t.finalPosWithoutSpin.z, c + 0.9f, -9);
			Assert.Equal("Throw House Stone", Ai(0, 0, (1, 0.1f, c), (0, -1.9f, 5), (0, -1.9f, 6), (0, -1.9f, 7), (0, -1.9f, 8)).Item1);
			ai.housex = new GaussParams();
			// This builds 11 stones at z -10, from x -2.1 to 0.9 in steps of 0.3. They block the
			// straight path, so with the house x spread reset the house shot must curl, and
			// spinDisplacement falls between -1 and -0.3.
			var wall = Enumerable.Range(0, 11).Select(i => (0, -2.1f + i * 0.3f, -10f)).ToArray();
			(said, t) = Ai(0, 0, wall.Append((0, 2, -16f)).ToArray());
			Assert.Equal("Throw House Stone", said);
			Assert.InRange(t.spinDisplacement, -1, -0.3f);
			// Behind the wall, even a take-out chance of 100 against a stone on the button ends in
			// a house shot.
			Assert.Equal("Throw House Stone", Ai(0, 100, wall.Append((0, 0.1f, c)).ToArray()).Item1);
		} finally {
			ai.firstShotGuardChance = guard;
			ai.takeOutChance = takeOut;
			ai.housex = housex;
		}
	}

	(Vector3, float) Throw(float x, float z, float spin) {
		// Throws from the far end toward (x, z), shifting the aim by the spin. It runs at least 5
		// frames and then until the stone is still. Curl is the largest x offset from the straight
		// line between start and target: halfway along the line, that line's x is x/2. The method
		// returns the resting position and the largest curl.
		CStone s = Place(0, 0, CCourt.halphLengthToCenter);
		s.ThrowBallToPosition(new Vector3(x + spin, 0, z), spin);
		float curl = 0;
		for (int f = 0; f < 5 || !s.isStill; f++) {
			EngineHost.RunFrame();
			curl = Mathf.Max(curl, Mathf.Abs(s.position.x - x * (CCourt.halphLengthToCenter - s.position.z) / (CCourt.halphLengthToCenter - z)));
		}
		return (s.position, curl);
	}

	[Fact]
	public void EachPhysicsModelGoesStraightWithoutSpinAndCurlsIntoTheHouseWithIt() {
		// Start is called for each model because the physics type is read when the scene loads.
		foreach (CStone.PhysicsType type in new[] { CStone.PhysicsType.SpinAndFrict, CStone.PhysicsType.SpinAsSpring, CStone.PhysicsType.FrictConstInXZ }) {
			MatchScene.physics = type;
			Start();
			var target = new Vector3(0, 0.1f, -14);
			var (rest, curl) = Throw(0, -14, 0);
			Assert.InRange(Vector3Ex.HorizontalDistance(rest, target), 0, 0.3f);
			// Without spin, the path must stay within 0.001 of the straight line.
			Assert.InRange(curl, 0, 0.001f);
			(rest, curl) = Throw(0, -14, 0.6f);
			Assert.InRange(curl, 0.01f, 1.2f);
			Assert.True(CCourt.IsInHouse(rest));
		}
		MatchScene.physics = CStone.PhysicsType.SpinAndFrict;
		Start();
		// A lower minVelocity on the prefab lets the stone roll on longer before it counts as
		// still.
		match.stonePrefab.GetComponent<CStone>().minVelocity = 0.05f;
		// The aim passed in is x + spin, which is -0.1 here. Spin -0.6 must curl the stone back to
		// x 0.5 within 0.3, after a bend of more than 0.1.
		var (at, bend) = Throw(0.5f, -13.4f, -0.6f);
		Assert.InRange(Vector3Ex.HorizontalDistance(at, new Vector3(0.5f, 0, -13.4f)), 0, 0.3f);
		Assert.True(bend > 0.1f);
	}

	[Fact]
	public void SpinForceSearchFindsTheSideForceThatLandsOnTheDestination() {
		Start();
		var physics = Place(0, 0, CCourt.halphLengthToCenter).GetComponent<CStonePhysicsSpinAndFrict>();
		Vector3 aim = new Vector3(0.6f, 0, -14);
		foreach (float dx in new[] { -0.6f, 0.6f }) {
			// For each side, the found force must carry the stone to within 0.01 of aim.x + dx,
			// and the sign of the force must match the side.
			float force = SpinForceCalculator.CalcSideForce(physics, aim + Vector3.right * dx, aim, 0.01f, 500);
			Assert.InRange(physics.FinalPos(aim, force, 100).x - aim.x - dx, -0.01f, 0.01f);
			Assert.Equal(Math.Sign(dx), Math.Sign(force));
		}
		// A destination 1000 units aside cannot be reached, and the search settles between 98.9
		// and 99.
		Assert.InRange(SpinForceCalculator.CalcSideForce(physics, aim + Vector3.right * 1000, aim, 0.01f, 40), 98.9f, 99);
	}

	[Fact]
	public void HumanThrowsOnReleaseOnTheSheetWithTheSliderSpinAndSweepsWhileTheFingerIsHeld() {
		Start(false);
		var human = (CHumanPlayer)match.players[0];
		EngineHost.RunUntil(() => human.inThrow, 200);
		Vector3 slider = MatchScene.uiCamera.WorldToScreenPoint(MatchScene.ui.spinSlider.target.transform.position);
		// The first press is on the stone with no drag, and the second drags the spin slider by
		// (640, 300). Releasing neither of them throws the stone.
		foreach (var (press, drag) in new[] { (MatchScene.camera.WorldToScreenPoint(human.stone.position), Vector3.zero), (slider, new Vector3(640, 300, 0)) }) {
			EngineHost.SetTouch(press, true);
			MatchRun.Frames(3);
			EngineHost.SetTouch(press + drag, true);
			MatchRun.Frames(3);
			EngineHost.SetTouch(press, false);
			MatchRun.Frames(2);
			Assert.True(human.inThrow);
		}
		EngineHost.Send("ZoomButton", "OnClick");
		// After zooming in, a held touch hides the arrow head, and releasing it leaves the broom
		// marker shown and the turn still open.
		EngineHost.SetTouch(new Vector3(640, 420, 0), true);
		MatchRun.Frames(30);
		Assert.False(MatchScene.ui.directionArrow.transform.Find("ArrowHead").GetComponent<Renderer>().enabled);
		EngineHost.SetTouch(Vector3.zero, false);
		MatchRun.Frames(2);
		Assert.True(human.inThrow && MatchScene.ui.broomMarker.gameObject.activeSelf);
		EngineHost.Send("BackButton", "OnClick");
		Assert.Equal(new Vector3(0, 1.5f, 17), MatchScene.camera.transform.position);
		MatchRun.Turn(human, new Vector3(0.3f, 0.5f, -13.6f), false);
		Assert.False(human.inThrow);
		MatchRun.Frames(1);
		CStone stone = match.thrown[0];
		// The slider's drag gave a spin of 0.5, so finalPosWithoutSpin is the target moved +0.5 in
		// x, which gives (0.8, 0, -13.6).
		Assert.Equal(0.5f, stone.lastThrow.spinDisplacement, 2);
		Assert.InRange(Vector3Ex.HorizontalDistance(stone.lastThrow.finalPosWithoutSpin, new Vector3(0.8f, 0, -13.6f)), 0, 0.05f);
		Assert.Equal(stone, match.currentThrownStone);
		var broom = MatchScene.ui.sweepers[0].GetComponent<Animator>();
		// The broom animates only while a touch is held after the throw.
		EngineHost.SetTouch(new Vector3(640, 300, 0), true);
		MatchRun.Frames(3);
		Assert.True(broom.GetBool("broom"));
		EngineHost.SetTouch(new Vector3(640, 300, 0), false);
		MatchRun.Frames(2);
		Assert.False(broom.GetBool("broom"));
	}
}
