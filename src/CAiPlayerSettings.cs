/*
 * Holds serializable AI skill profiles in a singleton asset. GetPlayer clamps the index, so an
 * out-of-range value picks the first or last profile, while an empty list makes the lookup throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class CAiPlayerSettings : ScriptableObjectSingleton<CAiPlayerSettings> {

	[System.Serializable]
	public class AiSettings {

		public string name;

		public GaussParams xaccuracy;
		public GaussParams zaccuracy;

		public GaussParams distanceFromGuard;

		public GaussParams housex;
		public GaussParams housez;

		public GaussParams avoidSpinX;

		public GaussParams takeOutStrength;
		public GaussParams normalSpin;

		/// <summary>
		/// Both chances are percentages compared against Random.Range(0, 100).
		/// </summary>
		public float firstShotGuardChance = 50;

		public float takeOutChance = 50;

	}

	public List<AiSettings> players;

	public AiSettings GetPlayer(int index) {
		return players [Mathf.Clamp (index, 0, players.Count - 1)];
	}

}
