/*
 * Static court dimensions and position tests for the play side: whether a stone touches the house
 * or sits in the free guard zone, and its horizontal distance to the house centre.
 */
using UnityEngine;

public class CCourt : MonoBehaviour {
	
	// Dimensions
	public static float halphWidth = 2.14f;
	public static float width = halphWidth * 2;
	public static float halphLengthToCenter = 14.116f;
	public static float halphLengthToMinPlay = 8.96f;
	public static float halphLengthToMaxPlay = 17.7f;
	public static float halphLenghtToHogLine = 8.9f;
	public static float stoneRadius = 0.1555f;
	public static int playSide = -1;
	public static float houseRadius = 1.48f;

	/// <summary>
	/// E.g. z -10: the side matches, 9.8445 &lt; 14.116, 10.1555 &gt;= 8.9, and the stone is 4.116
	/// from the centre, so it is outside the house and the result is true.
	/// </summary>
	public static bool IsInFreeGuardZone(Vector3 position) {

		// Wrong court side
		if (Mathf.Sign (position.z) != playSide) {
			return false;
		}

		// Past the center
		if (Mathf.Abs (position.z) - stoneRadius > CCourt.halphLengthToCenter) {
			return false;
		}

		// Before the hog line
		if (Mathf.Abs (position.z) + stoneRadius < CCourt.halphLenghtToHogLine) {
			return false;
		}

		return !IsInHouse (position);
	}

	public static bool IsInHouse(Vector3 position) {

		float distToCenter = Vector3Ex.HorizontalDistance(position, Vector3.forward * playSide * halphLengthToCenter);

		// A stone touching the edge counts: at distance 1.6, 1.6 - 0.1555 = 1.4445 <= 1.48.
		return distToCenter - stoneRadius <= CCourt.houseRadius;
	}

	public static float DistanceToCenter(Vector3 position) {

		return Vector3Ex.HorizontalDistance(position, Vector3.forward * playSide * halphLengthToCenter);
	}


}
