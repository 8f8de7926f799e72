/*
 * Singleton whose YDPI returns Unity's Screen.dpi.
 */
using UnityEngine;

public class GGScreenMetrics {
	public static readonly GGScreenMetrics instance = new GGScreenMetrics();

	public float YDPI {
		get {
			return Screen.dpi;
		}
	}
}
