/*
 * Switches scenes; the match scene's parameters go into a static field that is set before the
 * scene load starts.
 */
using UnityEngine;

public class ScreenNavigation {
	public static readonly ScreenNavigation instance = new ScreenNavigation();

	public void LoadMatch(CMatchParameters.CMatchParams parameters) {
		CMatchParameters.InitParameters = parameters;
		Application.LoadLevel("Match");
	}

	public void LoadMain(bool fromMatch) {
		Application.LoadLevel("Main");
	}
}
