/*
 * Small math helpers: average, clamped smoothstep curve, sign that keeps zero, and sign that
 * treats zero as positive.
 */
using UnityEngine;

public static class MathEx {
	public static float Avg(float a, float b) {
		return (a + b) * 0.5f;
	}

	public static float Hermite(float t) {
		t = Mathf.Clamp01(t);
		return t * t * (3f - 2f * t);
	}

	public static int SignWithZero(float v) {
		return v > 0 ? 1 : (v < 0 ? -1 : 0);
	}

	public static int SignZeroPositive(float v) {
		return v >= 0 ? 1 : -1;
	}
}
