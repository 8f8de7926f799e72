/*
 * Shows a countdown as "0:SS", truncating to whole seconds and clamping negatives to zero, so 7.9
 * shows "0:07".
 */
using UnityEngine;

public class DisconnectMessageController : MonoBehaviour {

	public UILabel timer;

	public void UpdateTimer(float timeRemaining) {
		if(timeRemaining < 0)
			timeRemaining = 0;
		UITools.ChangeText(timer, "0:" + ((int)timeRemaining).ToString("00"));
	}
}
