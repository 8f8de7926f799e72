/*
 * Plays the opponent's turn on this device from network messages. StartThrow places a stone at the
 * start point and shows a half-transparent aiming arrow, the spin slider and the sweepers.
 * RemoteArrowsUpdate and RemoteBroomMarkerUpdate only store target positions. While inThrow is
 * set, Update eases the shown arrow, spin arrow and broom marker toward those targets each frame.
 * ThrowStone passes the received end position and spin to the stone, hides the aiming UI, points
 * the camera at the stone and drops the stone reference, which ends the easing.
 */
using UnityEngine;
using System.Xml.Serialization;

using GGKit;
using PCore;
using GGKit.PLinq;

using G = GameGlobals;

public class CRemotePlayer : CPlayerBase
{

	/// <summary>
	/// A pair of aim positions, one for the direction arrow and one for the spin arrow.
	/// </summary>
	public struct ThrowPointingDirection
	{
		public	Vector3		dirArrowPointingPos;
		public	Vector3		spinArrowPointingPos;
	}

	protected	ArrowController		arrow;
	Plane					floor;

	/// <summary>
	/// These are the positions currently shown on screen, not fixed starting values, because Update
	/// moves them toward arrowsPointingPosition every frame.
	/// </summary>
	ThrowPointingDirection arrowsStartingPosition = new ThrowPointingDirection ()
	{
			dirArrowPointingPos = Vector3.zero,
			spinArrowPointingPos = Vector3.zero
			};

	/// <summary>
	/// The latest targets received from the network. Update reads a zero vector here as "no
	/// pointing yet".
	/// </summary>
	ThrowPointingDirection arrowsPointingPosition = new ThrowPointingDirection ()
	{
			dirArrowPointingPos = Vector3.zero,
			spinArrowPointingPos = Vector3.zero
			};
	
	/// <summary>
	/// The broom marker uses the same pairing as the arrows: the first field is the shown position
	/// and the second is the received target.
	/// </summary>
	Vector3 startingBroomMarkPos = Vector3.zero;
	Vector3 pointingBroomMarkPos = Vector3.zero;
	
	
	public override CStone CreateStone(GameObject prefab)
	{
		Debug.Log("CreateStone - remote");
		GameObject newBall = GameObject.Instantiate(prefab);
		 
		CStone stone = newBall.GetComponent<CStone>();
		// Stone.Init keeps this opponent mass only when it is non-zero. A mass of zero makes it
		// fall back to the summed weights of the stone's parts.
		stone.Init(match, playerTag, playerColor, CMatchParameters.InitParameters.multiplayerParams.GetBocceInfo(BoccePropertyType.BocceBall).lookIndex, CMatchParameters.InitParameters.multiplayerParams.opponentStoneMass);
		match.OnStoneCreated(stone);

		return stone;
	}

	public void Init(CMatchController match, ArrowController arrow, int playerTag, Color playerColor)
	{
		Init (match, playerTag, playerColor);

		this.arrow = arrow;
		
		floor = new Plane(Vector3.up, new Vector3(0, 0.5f, 0));
	}
	
	public override void StartThrow()
	{
		stone = CreateStone(match.stonePrefab);
		StartThrow(stone);
	}
	
	public override void StartThrow(CStone stone)
	{
		this.stone = stone;
		// ResetPositionTo makes the rigidbody kinematic and clears the spin, so the stone stays
		// put until ThrowStone launches it.
		this.stone.ResetPositionTo(initialStonePosition);
		arrow.SetOrigin(stone.transform.position);
	
		arrow.PointToIdle();
		arrow.Hide(false);
		
		Color col = playerColor;
		// The half alpha shows the arrow as idle. Update sets the full player colour once a
		// non-zero direction target arrives.
		col.a = 0.5f;
		arrow.SetColor(col);

		// The targets are reset before inThrow turns on, so Update does not start easing toward
		// the previous throw's aim.
		StartRemotePointing();

		inThrow = true;

		match.ui.camBeh.StopFollowingAndReset();

		// init UI
		match.ui.spinSlider.Show();
		
		match.ui.spinArrow.Hide (false);

		match.ui.ShowSweepers(playerTag);
	}

	/// <summary>
	/// This needs the stone set by StartThrow; it is null after an earlier ThrowStone.
	/// </summary>
	public void ThrowStone(MThrowStone ts)
	{
		stone.ThrowBallToPosition(ts.stonePosition, ts.spinx);

		match.ui.SweepersFollowStone(stone);
		
		arrow.Hide(true);
		
		match.ui.spinSlider.Hide();
		inThrow = false;
		
		match.ui.broomMarker.gameObject.SetActive( false);
		
		match.ui.camBeh.Follow(stone.transform);
		match.ui.spinArrow.Hide (true);
		
		// After this line inThrow is false, so Update returns early and never reads the null
		// stone.
		stone = null;
	}
	
	/// <summary>
	/// This only stores the new targets. Nothing on screen changes until the next Update, and only
	/// while a throw is in progress.
	/// </summary>
	public void RemoteArrowsUpdate(MChooseThrowDir throwDir)
	{
		arrowsPointingPosition.dirArrowPointingPos = throwDir.directionArrow;
		arrowsPointingPosition.spinArrowPointingPos = throwDir.spinArrow;
	}
	
	public void RemoteBroomMarkerUpdate(MUpdateBroomMarker mUpdateBroomMarker)
	{
		if (!inThrow)
			return;
		
		Transform broomMarker = match.ui.broomMarker;
		
		// When the marker first appears it is still inactive, so it jumps straight to the received
		// position instead of sliding in from an old spot.
		if (!broomMarker.gameObject.activeSelf)
		{
			startingBroomMarkPos = mUpdateBroomMarker.position;
			broomMarker.position = startingBroomMarkPos;
		}
		
		pointingBroomMarkPos = mUpdateBroomMarker.position;
		// The marker's visibility follows isEnabled. While it is hidden, Update does not move it.
		broomMarker.gameObject.SetActive(mUpdateBroomMarker.isEnabled);
	}
	
	/// <summary>
	/// Both the shown and the target positions are set to the arrow's idle position, so nothing
	/// moves until a message arrives. The spin arrow also starts at the direction arrow's idle
	/// position.
	/// </summary>
	private void StartRemotePointing()
	{		
		arrowsStartingPosition.dirArrowPointingPos = arrow.IdlePosition();
		arrowsStartingPosition.spinArrowPointingPos = arrow.IdlePosition();
		
		arrowsPointingPosition.dirArrowPointingPos = arrow.IdlePosition();
		arrowsPointingPosition.spinArrowPointingPos = arrow.IdlePosition();		
	}	

	void Update()
	{
		if(!inThrow)
			return;

		// arrows
		if(arrowsPointingPosition.dirArrowPointingPos != Vector3.zero)
		{
			// This is exponential easing: each frame covers a fraction of 4 × deltaTime of the
			// remaining gap. At 60 fps that is about 0.067 per frame. Lerp clamps the fraction at
			// 1, so a frame longer than 0.25 s snaps the arrow to its target.
			arrowsStartingPosition.dirArrowPointingPos = Vector3.Lerp (arrowsStartingPosition.dirArrowPointingPos, arrowsPointingPosition.dirArrowPointingPos, 4f * Time.deltaTime);
			arrow.PointTo(arrowsStartingPosition.dirArrowPointingPos);
			
			arrow.SetColor(playerColor);
		}
		
		// A zero spin target hides both the UI spin arrow and the stone's own rotation arrow. The
		// stone is always non-null here because inThrow is set.
		if (arrowsPointingPosition.spinArrowPointingPos == Vector3.zero)
		{
			match.ui.spinArrow.Hide (true);
			stone.rotArrow.gameObject.SetActive (false);
		}
		else
		{
			match.ui.spinArrow.Hide (false);
			
			match.ui.spinArrow.SetColor(Color.white);

			arrowsStartingPosition.spinArrowPointingPos = Vector3.Lerp (arrowsStartingPosition.spinArrowPointingPos, arrowsPointingPosition.spinArrowPointingPos, 4f * Time.deltaTime);
		
			match.ui.spinArrow.PointTo(arrowsStartingPosition.spinArrowPointingPos);
		}
		
		Transform broomMarker = match.ui.broomMarker;
		// The marker is eased only while it is visible; its target changes only through
		// RemoteBroomMarkerUpdate.
		if (broomMarker.gameObject.activeSelf)
		{
			startingBroomMarkPos = Vector3.Lerp (startingBroomMarkPos, pointingBroomMarkPos, 
			                                     4f * Time.deltaTime);
			
			broomMarker.position = startingBroomMarkPos;
		}
	}
	
	/// <summary>
	/// The base clear runs first, then both arrow targets go back to idle for the next throw.
	/// </summary>
	public override void ClearThrow ()
	{
		base.ClearThrow ();
		
		StartRemotePointing();
	}

}
