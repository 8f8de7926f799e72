// Stand-in for NGUI (UI library): UIScrollView, a clipped view whose content (its children) can be moved.
using UnityEngine;

public class UIScrollView : MonoBehaviour {
	public int width = 100;
	public int height = 100;

	public Vector3[] worldCorners { get { return UIWidget.Corners(transform, width, height); } }

	public void MoveRelative(Vector3 relative) {
		foreach (Transform child in transform)
			child.position += relative;
	}
}
