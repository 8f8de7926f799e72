/*
 * Full game-state message: active player, both scores, camera, sweep and throw flags, then every
 * stone. Send and Deserialize must keep the same field order, because the reader relies on
 * position alone.
 */
using System.Collections.Generic;

public class MGameSync
{
	public int activePlayerTag;
	public CurlingGameType.Score p1Score, p2Score;
	public bool isCamMoving, isSweepFollowing, inThrow;
	public List<StoneData> thrown;

	/// <summary>
	/// Takes a StoneData snapshot of each stone at call time.
	/// </summary>
	public void InitStoneData(List<CStone> stones, bool inThrow) {
		this.inThrow = inThrow;
		thrown = stones.ConvertAll(s => new StoneData(s));
	}

	public void Send(GGNetwork net) {
		net.BeginMessage(GGNetworkTypeMappings.GAME_SYNC);
		net.Write(activePlayerTag);
		foreach(CurlingGameType.Score s in new[] { p1Score, p2Score }) {
			net.Write(s.points);
			net.Write(s.totalPoints);
			net.Write(s.setsPoints);
		}
		net.Write(isCamMoving);
		net.Write(isSweepFollowing);
		net.Write(inThrow);
		net.Write(thrown.Count);
		foreach(StoneData s in thrown)
			s.Write(net);
		net.EndMessage();
	}

	CurlingGameType.Score ReadScore(GGNetwork net) {
		return new CurlingGameType.Score { points = net.ReadInt(), totalPoints = net.ReadInt(), setsPoints = net.ReadInt() };
	}

	public void Deserialize(GGNetwork net) {
		activePlayerTag = net.ReadInt();
		p1Score = ReadScore(net);
		p2Score = ReadScore(net);
		isCamMoving = net.ReadBool();
		isSweepFollowing = net.ReadBool();
		inThrow = net.ReadBool();
		thrown = new List<StoneData>();
		// The count written before the stones tells the reader how many StoneData entries follow.
		for(int n = net.ReadInt(); n > 0; n--)
			thrown.Add(new StoneData(net));
	}
}
