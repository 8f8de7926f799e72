/*
 * Broom marker message with position and visibility flag, read back in the order Send writes them.
 */
using UnityEngine;

public class MUpdateBroomMarker
{
	public Vector3 position;
	public bool isEnabled;

	public void Send(GGNetwork net) {
		net.BeginMessage(GGNetworkTypeMappings.BROOM_MARKER_UPDATE);
		net.Write(position);
		net.Write(isEnabled);
		net.EndMessage();
	}

	public void Deserialize(GGNetwork net) {
		position = net.ReadVector3();
		isEnabled = net.ReadBool();
	}
}
