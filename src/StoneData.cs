/*
 * Snapshot of one stone's physics and game state. It can be taken from a live stone, or read from
 * and written to the network. The reading constructor and Write must keep the same field order and
 * types, or a received snapshot is misread.
 */
using UnityEngine;

public class StoneData
{
	public Vector3 stonePosition, stoneVelocity, previousPosition;
	public int playerTag;
	public bool isInGame, isEnabled, previousIsInGame;

	public StoneData(CStone s) {
		stonePosition = s.position;
		stoneVelocity = s.GetComponent<Rigidbody>().velocity;
		playerTag = s.playerTag;
		isInGame = s.isInGame;
		isEnabled = s.gameObject.activeSelf;
		previousIsInGame = s.previousState.isInGame;
		previousPosition = s.previousState.position;
	}

	public StoneData(GGNetwork net) {
		stonePosition = net.ReadVector3();
		stoneVelocity = net.ReadVector3();
		playerTag = net.ReadInt();
		isInGame = net.ReadBool();
		isEnabled = net.ReadBool();
		previousIsInGame = net.ReadBool();
		previousPosition = net.ReadVector3();
	}

	public void Write(GGNetwork net) {
		net.Write(stonePosition);
		net.Write(stoneVelocity);
		net.Write(playerTag);
		net.Write(isInGame);
		net.Write(isEnabled);
		net.Write(previousIsInGame);
		net.Write(previousPosition);
	}
}
