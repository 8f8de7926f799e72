// Stand-in for NGUI (UI library): UICamera, the camera of the interface and the current touch.
using UnityEngine;

public class UICamera : MonoBehaviour {
	public class MouseOrTouch {
		public Vector2 pos { get { return Input.mousePosition; } }
	}

	public static Camera mainCamera;
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	void Awake() {
		mainCamera = GetComponent<Camera>();
	}
}
