/*
 * A stone physics strategy with a constant friction force toward +Z and a sideways force
 * proportional to the gap between the stone's X and −spinDisplacement. This pulls the stone like a
 * spring toward that line, and a zero displacement turns the pull off. Throws compute the launch
 * speed the same way as the other strategies and store the displacement unchanged.
 */
using UnityEngine;
using System.Collections;

using GGKit;
using PCore;
using G = GameGlobals;

public class CStonePhysicsSpinAsSpring : CStonePhysicsBase
{
	protected	Rigidbody					myRigidbody;
	protected	Transform					myTransform;

	float	minVelocity;
	float	spinDisplacement;
	float	friction;

	/// <summary>
	/// The spring stiffness; it multiplies the X gap into a force and is not scaled by mass.
	/// </summary>
	public float curvingConst = 0.7f;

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

		if(myRigidbody.velocity.magnitude < minVelocity)
		{
			myRigidbody.velocity = Vector3.zero;
			spinDisplacement = 0;
			Debug.Log("myRigidbody.velocity.magnitude spinx = 0 ");
			return;
		}

		Vector3 v = myRigidbody.velocity;
		Vector3 frict = Vector3.forward * friction * myRigidbody.mass * Physics.gravity.magnitude ;

		float pointRemainsOnSameSideInZ = v.z;
		float minFrictForVelocityInZ = (-frict.z) * (Time.fixedDeltaTime / myRigidbody.mass);
		// The stone stops when one step of friction would reverse its Z motion.
		if (Mathf.Abs(pointRemainsOnSameSideInZ) < Mathf.Abs(minFrictForVelocityInZ))
		{
			myRigidbody.velocity = Vector3.zero;
			spinDisplacement = 0;
		}
		else
		{
			// For example, a spinDisplacement of 0.5 with the stone at x = 0.2 gives mul = −0.7
			// and a force of −0.49. A spin of exactly 0 gives no pull even when the stone is
			// off-centre.
			float mul = (spinDisplacement == 0) ? 0 : -spinDisplacement - myTransform.position.x;

			frict += Vector3.right * mul * curvingConst;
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
		Debug.Log(finalPosWithoutSpin);
		Debug.Log(spinDisplacement);

		finalPosWithoutSpin.y = myTransform.position.y;

		float mu = friction;
		float g = Physics.gravity.magnitude;
		
		Vector3 direction = finalPosWithoutSpin - myTransform.position;

		// calculate distance
		float d = direction.magnitude;

		float initSpeed = Mathf.Sqrt(2 * mu * g * d);

		// set start velocity
		Vector3 v = direction.normalized * initSpeed;

		// set spinDisplacement
		SetSpinForce(spinDisplacement);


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
