/*
 * A stone physics strategy with a constant friction force toward +Z, so it slows a stone moving
 * toward −Z. It adds a sideways force against the X motion plus a spin term scaled by mass. A
 * throw solves the launch speed from the distance under a uniform deceleration of mu × g. It also
 * turns the spin displacement into a sideways acceleration from the estimated stopping time.
 */
using UnityEngine;
using System.Collections;

using GGKit;
using PCore;
using G = GameGlobals;

public class CStonePhysicsFrictConstXZ : CStonePhysicsBase
{
	protected	Rigidbody					myRigidbody;
	protected	Transform					myTransform;

	float	minVelocity;
	float	spinDisplacement;
	float	friction;

	CStone stone;

	public	override	void		Init(float minVelocity, float friction, CStone stone)
	{
		myRigidbody = GetComponent<Rigidbody>();
		myTransform = transform;

		this.minVelocity = minVelocity;
		this.friction = friction;
		
		spinDisplacement = 0;

		this.stone = stone;
	}

	protected	override	void		PhysicsUpdate()
	{
		if(myRigidbody.isKinematic)
			return;

		// Below minVelocity the stone is stopped and its spin is cleared.
		if(myRigidbody.velocity.magnitude < minVelocity)
		{
			myRigidbody.velocity = Vector3.zero;
			spinDisplacement = 0;
			Debug.Log("myRigidbody.velocity.magnitude spinx = 0 ");
			return;
		}

		Vector3 v = myRigidbody.velocity;
		// The force has magnitude mu × m × g and always points along +Z, whatever the direction of
		// the velocity.
		Vector3 frict = Vector3.forward * friction * myRigidbody.mass * Physics.gravity.magnitude ;
	  
		// The side force is 30% of the friction magnitude and acts against the sign of the X
		// velocity.
		float spinForceMag = friction * myRigidbody.mass * Physics.gravity.magnitude * 0.3f;

		spinForceMag *= -MathEx.SignWithZero(v.x);

		frict += Vector3.right * spinForceMag;

		float pointRemainsOnSameSideInZ = v.z;
		// This is the Z speed one physics step of friction removes: with mu 0.5, g 9.81 and a step
		// of 0.02 it is 0.098. Below that the stone stops instead of overshooting and reversing.
		float minFrictForVelocityInZ = (-frict.z) * (Time.fixedDeltaTime / myRigidbody.mass);
		if (Mathf.Abs(pointRemainsOnSameSideInZ) < Mathf.Abs(minFrictForVelocityInZ))
		{
			myRigidbody.velocity = Vector3.zero;
			spinDisplacement = 0;
		}
		else
		{
			// spinDisplacement acts as an acceleration here, so it is multiplied by the mass to
			// give a force.
			frict += Vector3.right * spinDisplacement * myRigidbody.mass;
			myRigidbody.AddForce(frict);	
		}
	}

	protected	override void		FixedUpdate()
	{
		PhysicsUpdate();
	}

	public		override	void		SetSpinForce(float spinx)
	{
		spinDisplacement = spinx;
	}

	public		override	void		ThrowBallToPosition(Vector3 finalPosWithoutSpin, float spinDisplacement)
	{
		// calculate velocity
		finalPosWithoutSpin.y = myTransform.position.y;

		float mu = friction;
		float g = Physics.gravity.magnitude;
		
		Vector3 direction = finalPosWithoutSpin - myTransform.position;

		// calculate distance
		float d = direction.magnitude;

		// The launch speed comes from v² = 2·mu·g·d. With mu 0.5, g 9.81 and d 10 it is about 9.9.
		float initSpeed = Mathf.Sqrt(2 * mu * g * d);

		// set start velocity
		Vector3 v = direction.normalized * initSpeed;

		// The stopping time is speed divided by deceleration: 9.9 / 4.905 gives about 2.02 s.
		float t = initSpeed / (mu * Mathf.Abs(g));

		// set spinDisplacement
		SetSpinForce(-4.2f*spinDisplacement/(t*t));

		ThrowBall(v);
	}

	protected	override		void		ThrowBall(Vector3 velocity)
	{
		StartCoroutine(DoTrowBall(velocity));		
	}

	protected	override		IEnumerator		DoTrowBall(Vector3 velocity)
	{
		myRigidbody.isKinematic = false;
		myRigidbody.useGravity = true;

		if(myRigidbody.isKinematic)
			yield return new WaitForFixedUpdate();

		myRigidbody.velocity = velocity;
		stone.OnStoneThrown();
	}

}
