/*
 * The base for stone physics strategies: every member is an empty virtual method and FinalPos
 * returns zero, so a subclass supplies the behaviour that CStone drives through Init, SetSpinForce
 * and ThrowBallToPosition.
 */
using UnityEngine;
using System.Collections;

using GGKit;
using PCore;
using G = GameGlobals;


public class CStonePhysicsBase : MonoBehaviour
{
	public		virtual		void		Init(float minVelocity, float friction, CStone stone)
	{
		
	}
	
	protected	virtual		void		PhysicsUpdate()
	{
		
	}

	protected	virtual		void		FixedUpdate()
	{
		
	}
	
	public		virtual		void		SetSpinForce(float spinForce)
	{
		
	}

	public		virtual		void		ThrowBallToPosition(Vector3 finalPosWithoutSpin, float spinDisplacement)
	{
		
	}
	protected	virtual		void		ThrowBall(Vector3 velocity)
	{
		
	}
	protected	virtual		IEnumerator	DoTrowBall(Vector3 velocity)
	{
		yield return null;
	}

	public		virtual		Vector3		FinalPos(Vector3 finalPosWithoutSpin, float spinForceMag, int maxIters)
	{
		return Vector3.zero;
	}
}
