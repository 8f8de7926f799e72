/*
 * Network message carrying the direction and spin arrow points; Deserialize reads the two vectors
 * in the order Send writes them.
 */
using UnityEngine;

public class MChooseThrowDir
{
	public Vector3 directionArrow, spinArrow;

	public void Send(GGNetwork net) {
		net.BeginMessage(GGNetworkTypeMappings.CHOOSE_ARROW_DIRECTION);
		net.Write(directionArrow);
		net.Write(spinArrow);
		net.EndMessage();
	}

	public void Deserialize(GGNetwork net) {
		directionArrow = net.ReadVector3();
		spinArrow = net.ReadVector3();
	}
}
