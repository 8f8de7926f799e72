/*
 * Keeps a stack of UI layer objects. A pushed layer hides the previous top unless it is a popup,
 * and popping hides the top and shows the layer below again.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationManager : BehaviourSingletonInit<NavigationManager> {
	List<GameObject> stack = new List<GameObject>();

	public GameObject top { get { return stack.Count > 0 ? stack[stack.Count - 1] : null; } }

	public void Push(GameObject layer, bool isPopup = false) {
		if (!isPopup && top != null)
			top.SetActive(false);
		stack.Add(layer);
		layer.SetActive(true);
	}

	public void Pop(bool force) {
		// Unless forced, the bottom layer is never popped, so the stack cannot empty.
		if (stack.Count < (force ? 1 : 2))
			return;
		top.SetActive(false);
		stack.RemoveAt(stack.Count - 1);
		if (top != null)
			top.SetActive(true);
	}
}
