/*
 * Base for a match participant: holds its tag, colour, current stone and throw flag, and creates
 * stones bound to the match, leaving how a throw starts to subclasses.
 */
using UnityEngine;

public class CPlayerBase : MonoBehaviour
{	
	public int playerTag {
		get; set;
	}
	
	public Color playerColor {
		get; set;
	}
	
	public Vector3 initialStonePosition {
		get {
			// With farCourtSide at -1 the stone starts at z = +halphLengthToCenter, at height 0.1.
			return new Vector3(0, 0.1f, -farCourtSide * CCourt.halphLengthToCenter);
		}
	}
	
	protected CMatchController match;
	protected int farCourtSide = -1;
	
	public CStone stone;
	public bool inThrow;

	// MonoBehaviour ---------------------

	public void Init(CMatchController match, int playerTag, Color playerColor)
	{
		this.playerTag = playerTag;
		this.playerColor = playerColor;
		this.match = match;
	}
	
	public virtual void StartThrow()
	{
	}
	
	public virtual void StartThrow(CStone stone)
	{	
	}
	
	public virtual CStone CreateStone(GameObject prefab)
	{
        Debug.Log("CreateStone - base");
		GameObject stone = Instantiate(prefab);
		CStone cstone = stone.GetComponent< CStone >();
		
		cstone.Init(match, playerTag, playerColor, 0, 0);
		// The match is told of each new stone, so it can track it.
		match.OnStoneCreated(cstone);
		return cstone;
	}

	public virtual void ClearThrow()
	{
		stone = null;
		inThrow = false;
	}
}
