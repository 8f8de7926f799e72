// Stand-in for NGUI (UI library): UIWidget, a rectangle of the interface with size, colour and corners.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }

	public Vector3[] worldCorners { get { return Corners(transform, width, height); } }

	public static Vector3[] Corners(Transform t, float w, float h) {
		Vector3 p = t.position, s = t.lossyScale;
		float x = w * s.x * 0.5f, y = h * s.y * 0.5f;
		return new Vector3[] { new Vector3(p.x - x, p.y - y, p.z), new Vector3(p.x - x, p.y + y, p.z), new Vector3(p.x + x, p.y + y, p.z), new Vector3(p.x + x, p.y - y, p.z) };
	}
}
