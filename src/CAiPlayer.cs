/*
 * Drives a computer-controlled curling player. StartThrow spawns a stone, and 0.75 seconds later
 * the player picks a shot from the scoring situation and random draws from its settings profile.
 * Each shot type (house draw, guard or take-out) turns a target position plus random error into a
 * call to Throw. Throw launches the held stone, points the camera and sweepers at it, restarts the
 * sweep simulation and clears the held stone. CanReachPosition sphere-casts toward a target to
 * decide whether a stone blocks the path, and that check steers the choice between shots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class CAiPlayer : CPlayerBase {

	public int aiPlayerDefinitionIndex;

	/// <summary>
	/// Resolved on every access through the singleton, so a changed index or settings asset takes
	/// effect on the next read.
	/// </summary>
	public CAiPlayerSettings.AiSettings ai {
		get { return ScriptableObjectSingleton<CAiPlayerSettings>.instance.GetPlayer (aiPlayerDefinitionIndex); }
	}

	/// <summary>
	/// The profile index is stored before the base Init runs, so ai already resolves to this
	/// profile.
	/// </summary>
	public void Init(CMatchController match, int playerTag, Color playerColor, int aiPlayerDefinitionIndex) {

		this.aiPlayerDefinitionIndex = aiPlayerDefinitionIndex;

		Init (match, playerTag, playerColor);
	}

	public override void StartThrow() {

		stone = CreateStone (match.stonePrefab);
		stone.ResetPositionTo (initialStonePosition);

		match.ui.camBeh.StopFollowingAndReset ();

		// Throw after some time
		StopAllCoroutines ();
		MonoBehaviourExtensions.WaitAndExecute (this, 0.75f, () => {
			DoThrowWithTactics();
		});

		match.ui.ShowSweepers (playerTag);
	}


	private void DoThrowWithTactics () {

		CurlingGameType gameType = match.gameType;

		int numThrown = gameType.ThrownStonesFromPlayer(playerTag);

		bool shouldGuard = numThrown % 2 == 0;

		CStone closestScoringStone = gameType.ClosestScoringStone();

		// True once the thrown list reaches the game's stone total, e.g. 16 stones in game and 16
		// thrown entries.
		bool isLastStone = (match.gameType.numStonesInGame <= match.thrown.Count);

		// If players stone is closest to center, throw for house center.
		if (closestScoringStone != null && closestScoringStone.playerTag == playerTag) {

			// With the lead held, the last stone is drawn to the house; otherwise the leading
			// stone is guarded when its path is clear, else the stone is drawn to the house.
			if (isLastStone) {

				// Throw hard at center
				ThrowHouseStone();

			} else if (CanReachPosition(closestScoringStone.position)) {

				ThrowGuardStone(closestScoringStone);

			} else {

				ThrowHouseStone();
			}
		
		// If other players stone is closest to center, try to settle for good position or take it out
		} else if (closestScoringStone != null && closestScoringStone.playerTag != playerTag) {

			// takeOutChance is a percentage: with 50, the roll is below 50 about half the time.
			bool tryTakeItOut = (Random.Range (0f, 100f) < ai.takeOutChance);

			if (tryTakeItOut && CanReachPosition(closestScoringStone.position)) {

				TakeOut(closestScoringStone.position);

			} else if (tryTakeItOut) {
			
				// Falls back to the first reachable stone in ScoringStones order; if none can be
				// reached, it draws to the house instead.
				List<CStone> stones = match.gameType.ScoringStones();

				foreach (CStone stone in stones) {
				
					if (CanReachPosition(stone.position)) {

						TakeOut(stone.position);
						return;
					}
				}

				ThrowHouseStone();
			} else {

				ThrowHouseStone();
			}

		// No Stones scoring, so just try to get in
		} else {

			// Guards an empty house only early, with at most two stones thrown, and only when the
			// firstShotGuardChance percent roll succeeds.
			bool guardWhenEmpty = match.thrown.Count <= 2 && Random.Range(0f, 100f) < ai.firstShotGuardChance;

			if (guardWhenEmpty) {

				// The target lies on the centre line, one house radius short of the far centre:
				// 14.116 - 1.48 = 12.636 along z.
				ThrowGuardStone(Vector3.forward * farCourtSide * (CCourt.halphLengthToCenter - CCourt.houseRadius));

			} else {

				ThrowHouseStone();
			}
		}
	}

	private void TakeOut(Vector3 stonePosition) {

		Debug.Log ("Take Out");

		// Each axis error takes its size from a Gauss draw and its sign from a coin flip.
		Vector3 stoneOffset = new Vector3(RandomSign() * ai.xaccuracy.Random (), 0, RandomSign() * ai.zaccuracy.Random ());


		Vector3 hitVector = (stonePosition + stoneOffset);

		// Scales the world-space target away from the origin, e.g. a draw of 0.2 turns z 14 into
		// 16.8.
		hitVector *= 1f + ai.takeOutStrength.Random (); // Add some extra strength

		Throw (hitVector, 0);
	}

	private int RandomSign() {
		// Returns -1 for 50 to 99 and 1 for 0 to 49, so each sign has an even chance.
		return Random.Range (0, 100) >= 50 ? -1 : 1;
	}

	private void ThrowHouseStone() {

		Debug.Log ("Throw House Stone");

		// The draws are fractions of the house radius: a draw of 0.5 gives an offset of 0.74.
		float housex = RandomSign() * ai.housex.Random () * CCourt.houseRadius;
		float housez = RandomSign() * ai.housez.Random () * CCourt.houseRadius;

		Vector3 pos = Vector3.forward * farCourtSide * CCourt.halphLengthToCenter + new Vector3 (housex, 0, housez);

		 if (CanReachPosition(pos)) {

			Throw (pos, RandomSign() * ai.normalSpin.Random());

		} else {

			// The target is blocked, so the guards' average x offset from the target picks the
			// spin direction.
			List<CStone> guardStones = GetGuardStones (pos);

			float guardStonesXValue = 0;

			foreach (CStone stone in guardStones) {
				guardStonesXValue += (stone.position.x - pos.x) / guardStones.Count; // Calculate average value 
			}

			// E.g. guards at x 0.3 and 0.1 with target x 0 average 0.2, which gives positive spin.
			float spinx = MathEx.SignZeroPositive (guardStonesXValue) * ai.avoidSpinX.Random();

			Throw (pos, spinx);

		}
	}
	
	/// <summary>
	/// Counts in-play stones, other than the held one, whose |z| is smaller than the target's by
	/// more than a stone radius, whatever their x.
	/// </summary>
	public List<CStone> GetGuardStones(Vector3 position) {

		List<CStone> guardStones = new List<CStone> ();

		foreach (CStone stone in match.thrown) {

			bool shouldCountStone = (stone.isInGame 
				&& stone != this.stone
				&& Mathf.Abs (stone.position.z) < Mathf.Abs (position.z) - CCourt.stoneRadius
				);

			if (!shouldCountStone) {
				continue;
			}

			guardStones.Add (stone);
		}

		return guardStones;
	}

	private void ThrowGuardStone(CStone protectStone) {

		ThrowGuardStone (protectStone.position);
	}

	private void ThrowGuardStone(Vector3 protectStonePosition) {

		Debug.Log ("Throw Guard Stone");

		Vector3 toProtectStone = (protectStonePosition - stone.position).OnGround(0);

		float distanceFromGuardStone = ai.distanceFromGuard.Random ();

		// Aims short of the protected stone along the line to it: 10 away with a draw of 2 puts
		// the throw point 8 along.
		Vector3 throwPos = stone.position + toProtectStone - toProtectStone.normalized * distanceFromGuardStone;

		Vector3 stoneOffset = new Vector3(RandomSign() * ai.xaccuracy.Random (), 0, RandomSign() * ai.zaccuracy.Random ());

		throwPos += stoneOffset;

		Throw (throwPos, 0);
	}

	/// <summary>
	/// Needs a held stone. The spin is also added to the target x, which shifts the aim sideways by
	/// the same amount.
	/// </summary>
	private void Throw (Vector3 position, float spinx) {

		position.x += spinx;

		stone.ThrowBallToPosition (position, spinx);

		match.ui.camBeh.Follow (stone.transform);

		match.ui.SweepersFollowStone (stone);

		sweepSim.SetSweepStart ();

		// Later shot helpers need a new StartThrow once the stone is released.
		stone = null;
	}
		

	/// <summary>
	/// Casts a stone-radius sphere from the held stone toward the target. Only in-play stones
	/// tagged "Stone", other than the held one and with |z| smaller than the target's, block it;
	/// otherwise it returns true.
	/// </summary>
	public bool CanReachPosition(Vector3 position) {

		Vector3 dir = (position - stone.position).OnGround(0);

		Ray ray = new Ray (stone.position, dir);

		RaycastHit[] hits = Physics.SphereCastAll (ray, CCourt.stoneRadius);

		Debug.Log ("Position " + position);

		foreach (RaycastHit hit in hits) {

			if (hit.collider.gameObject.tag != "Stone") {
				continue;
			}

			Debug.Log ("Hit " + hit.collider.gameObject + " pos " + hit.collider.transform.position);

			CStone stoneBeh = hit.collider.GetComponent<CStone> ();

			bool collidesWithStone = (
				stoneBeh.isInGame
				&& stoneBeh != stone
				&& Mathf.Abs (stoneBeh.position.z) < Mathf.Abs (position.z) - CCourt.stoneRadius
			);

			if (collidesWithStone) {

				Debug.Log("Hit Stone " + stoneBeh.position);

				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// While the sweepers follow, sweeping runs in bursts of 2 to 5 seconds. Between bursts, each
	/// frame has a 1% chance to start another.
	/// </summary>
	public class SweepSimulation {

		private const float minSweepTime = 2;
		private const float maxSweepTime = 5;
		private float sweepTimeLeft;

		private float GetSweepTime()
		{
			return Random.Range (minSweepTime, maxSweepTime);
		}

		public void UpdateSweep(MatchUI ui)
		{
			if (ui.AreSweepersFollowing () == false) {
				return;
			}

			if (this.sweepTimeLeft <= 0) {	

				ui.SweepersSetSweep (false);

				if (this.IsNewSweepStart ()) {

					this.InitNewSweep ();

				}

			} else {

				this.sweepTimeLeft -= Time.deltaTime;

				ui.SweepersSetSweep (true);
			}
		}

		public void SetSweepStart () {
			// Zero time starts the simulation idle, waiting for the 1% roll.
			this.sweepTimeLeft = 0;
		}

		private bool IsNewSweepStart()
		{
			return Random.Range (0f, 100f) < 1f;	
		}

		private void InitNewSweep()
		{
			sweepTimeLeft =  GetSweepTime ();
		}

	}

	SweepSimulation sweepSim = new SweepSimulation();

	/// <summary>
	/// Sweeping is simulated only while this player is the active one.
	/// </summary>
	void Update () {

		if (match.gameType.activePlayerTag == playerTag) {

			this.sweepSim.UpdateSweep (match.ui);

		}
	}
}
