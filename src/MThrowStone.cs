/*
 * Throw message with target position and sideways spin; fields are read back in the order they
 * were written.
 */
using UnityEngine;

public class MThrowStone
{
	public Vector3 stonePosition;
	public float spinx;

	public void Send(GGNetwork net) {
		net.BeginMessage(GGNetworkTypeMappings.I_START_THROW);
		net.Write(stonePosition);
		net.Write(spinx);
		net.EndMessage();
	}

	public void Deserialize(GGNetwork net) {
		stonePosition = net.ReadVector3();
		spinx = net.ReadFloat();
	}
}
