/*
 * Draws a normal sample with the Box-Muller transform, scaled by sigma around mean, and clamps it
 * to min..max only when max exceeds min.
 */
using UnityEngine;

[System.Serializable]
public class GaussParams {
	public float mean;
	public float sigma;
	public float min;
	public float max;

	public float Random() {
		float u = 1f - UnityEngine.Random.value;
		float g = Mathf.Sqrt(-2f * Mathf.Log(u)) * Mathf.Cos(2f * Mathf.PI * UnityEngine.Random.value);
		float v = mean + sigma * g;
		return max > min ? Mathf.Clamp(v, min, max) : v;
	}
}
