/*
 * Escape pops this layer when it is the navigation stack's top, but never pops the last layer.
 */
using UnityEngine;

public class UILayer : MonoBehaviour {
	protected virtual void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && NavigationManager.instance.top == gameObject)
			NavigationManager.instance.Pop(false);
	}
}
