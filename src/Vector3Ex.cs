/*
 * Vector helpers that ignore height: distance in the x–z plane, and a copy with y replaced (0 by
 * default).
 */
using UnityEngine;

public static class Vector3Ex {
	public static float HorizontalDistance(Vector3 a, Vector3 b) {
		return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
	}

	public static Vector3 OnGround(this Vector3 v, float y = 0) {
		return new Vector3(v.x, y, v.z);
	}
}
