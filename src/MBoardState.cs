/*
 * Board snapshot of stone data. Send writes the thrown stones' count and data as a ball-position
 * message. Deserialize reads them into the array sized by Init, which must be large enough for the
 * count.
 */
using System.Collections.Generic;

public class MBoardState
{
	public int stonesCount;
	public StoneData[] stones;

	public void Init(int maxStones) {
		stones = new StoneData[maxStones];
	}

	public void Init(MBoardState copy) {
		stonesCount = copy.stonesCount;
		stones = (StoneData[])copy.stones.Clone();
	}

	public void Send(List<CStone> thrown, GGNetwork net) {
		net.BeginMessage(GGNetworkTypeMappings.BALL_POSITION);
		net.Write(thrown.Count);
		foreach(CStone s in thrown)
			new StoneData(s).Write(net);
		net.EndMessage();
	}

	public void Deserialize(GGNetwork net) {
		stonesCount = net.ReadInt();
		for(int i = 0; i < stonesCount; i++)
			stones[i] = new StoneData(net);
	}
}
