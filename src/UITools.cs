/*
 * Small NGUI helpers for label text, sprite names and scrolling a widget into place.
 */
using UnityEngine;

public static class UITools {
	public static void ChangeText(UILabel label, string text) {
		label.text = text;
	}

	public static void ChangeSprite(UISprite sprite, string spriteName) {
		if (sprite.spriteName != spriteName)
			sprite.spriteName = spriteName;
	}

	public static void AlignToLeftOnScroll(UIWidget widget, UIScrollView scroll, float offset) {
		// The offset is in the scroll view's local units and is scaled to world units; the move
		// shifts the content so the widget's left edge lands at that point.
		float left = scroll.worldCorners[0].x + offset * scroll.transform.lossyScale.x;
		scroll.MoveRelative(new Vector3(left - widget.worldCorners[0].x, 0f, 0f));
	}
}
