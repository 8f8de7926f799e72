/*
 * Trigger volume that takes any in-game stone entering it out of play; stay and exit do nothing.
 */
using UnityEngine;

public class BallOutsideBounds : MonoBehaviour {
	protected virtual void OnTriggerEnter(Collider other) {
		CStone stone = other.GetComponent<CStone>();
		if (stone != null && stone.isInGame)
			stone.RemoveFromPlay();
	}

	protected virtual void OnTriggerStay(Collider other) {
	}

	protected virtual void OnTriggerExit(Collider other) {
	}
}
