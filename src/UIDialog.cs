/*
 * One-button dialog. ShowOk fills the labels, stores the callback and pushes the dialog as a popup
 * over the current layer; OnOK closes it and passes true to the callback.
 */
using UnityEngine;
using System;

public class UIDialog : UILayer {
	public static UIDialog instance;
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel buttonLabel;
	Action<bool> onDone;

	void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	public void ShowOk(string title, string message, string button, Action<bool> onDone) {
		UITools.ChangeText(titleLabel, title);
		UITools.ChangeText(messageLabel, message);
		UITools.ChangeText(buttonLabel, button);
		this.onDone = onDone;
		NavigationManager.instance.Push(gameObject, true);
	}

	public void OnOK() {
		NavigationManager.instance.Pop(true);
		// Only this button reports back; leaving by Escape through the base class pops the dialog
		// without calling onDone.
		onDone(true);
	}
}
