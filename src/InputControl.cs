/*
 * Wraps the held state of the primary mouse button for game input.
 */
using UnityEngine;

public static class InputControl {
	public static bool mouseButton {
		get { return Input.GetMouseButton(0); }
	}
}
