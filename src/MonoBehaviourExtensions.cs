/*
 * Runs an action after a delay in scaled seconds as a coroutine on the given behaviour, whose game
 * object must stay active for it to fire.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions {
	public static Coroutine WaitAndExecute(this MonoBehaviour behaviour, float delay, Action action) {
		return behaviour.StartCoroutine(DoWaitAndExecute(delay, action));
	}

	static IEnumerator DoWaitAndExecute(float delay, Action action) {
		yield return new WaitForSeconds(delay);
		action();
	}
}
