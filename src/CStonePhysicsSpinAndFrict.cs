/*
 * A stone physics strategy with kinetic friction opposite the velocity and a constant sideways
 * force along X. A throw sets the launch speed from the distance, then asks SpinForceCalculator
 * for the side force, passing this component so that FinalPos, a forward simulation of the same
 * model, can predict where the stone stops. The coroutine that launches the stone keeps that spin
 * across the physics step it waits.
 */
using UnityEngine;
using System.Collections;

using GGKit;
using PCore;
using G = GameGlobals;

public class CStonePhysicsSpinAndFrict : CStonePhysicsBase
{
	protected	Rigidbody					myRigidbody;
	protected	Transform					myTransform;

	float	minVelocity;
	float	spinForce;
	float	friction;

	/// <summary>
	/// predictionTimestep is the step FinalPos integrates with. convFact is the fraction of launch
	/// speed below which FinalPos stops.
	/// </summary>
	public float	predictionTimestep = 0.1f;
	public float convFact = 0.001f;

	CStone stone;

	public	override	void		Init(float minVelocity, float friction, CStone stone)
	{
		myRigidbody = GetComponent<Rigidbody>();
		myTransform = transform;

		this.minVelocity = minVelocity;
		this.friction = friction;
		
		spinForce = 0;

		this.stone = stone;
	}

	protected	override	void		PhysicsUpdate()
	{
		if(myRigidbody.isKinematic)
			return;

		if(myRigidbody.velocity.magnitude < minVelocity)
		{
			myRigidbody.velocity = Vector3.zero;
			spinForce = 0;
			Debug.Log("myRigidbody.velocity.magnitude spinx = 0 ");
			return;
		}

		Vector3 v = myRigidbody.velocity;
		// Friction has magnitude mu × m × g and points opposite the current velocity.
		Vector3 frict = - v.normalized * friction * myRigidbody.mass * Physics.gravity.magnitude ;

		float mag = v.magnitude;
		// This is the speed one step of friction removes. A stone slower than that is stopped
		// rather than reversed.
		float minFrictForVelocity = frict.magnitude * (Time.fixedDeltaTime / myRigidbody.mass);
		if (Mathf.Abs(mag) < Mathf.Abs(minFrictForVelocity))
		{
			myRigidbody.velocity = Vector3.zero;
			spinForce = 0;
		}
		else
		{
			// spinForce is applied as a force, not scaled by mass, along +X.
			frict += Vector3.right * spinForce;
			myRigidbody.AddForce(frict);	
		}
	}

	protected	override void		FixedUpdate()
	{
		PhysicsUpdate();
	}

	public		override	void		SetSpinForce(float spinForce)
	{
		this.spinForce = spinForce;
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

		float initSpeed = Mathf.Sqrt(2 * mu * g * d);

		// set start velocity
		Vector3 v = direction.normalized * initSpeed;

		// calculate spinForce
		float spinForce = SpinForceCalculator.CalcSideForce(this, finalPosWithoutSpin + new Vector3(-spinDisplacement,0, 0), finalPosWithoutSpin, 0.01f, 500);
		SetSpinForce(spinForce);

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

		// Always waits one physics step after leaving kinematic mode before velocity is set, so it
		// is applied to a dynamic body. That step sees the stone at rest and clears the spin, so
		// the spin is put back.
		float spin = spinForce;
		yield return new WaitForFixedUpdate();
		spinForce = spin;

		myRigidbody.velocity = velocity;
		stone.OnStoneThrown();
	}

	/// <summary>
	/// Predicts the resting point by integrating with per-unit-mass accelerations. It stops after
	/// maxIters steps or once speed falls to convFact times the launch speed; for example 0.001 ×
	/// 9.9 gives a cutoff of 0.0099. A positive Z velocity is clamped to zero, so the prediction
	/// never moves back toward +Z.
	/// </summary>
	public		override	Vector3		FinalPos(Vector3 finalPosWithoutSpin, float spinForceMag, int maxIters)
	{
		finalPosWithoutSpin.y = myTransform.position.y;
		
		float mu = friction;
		float g = Physics.gravity.magnitude;
		
		Vector3 direction = finalPosWithoutSpin - myTransform.position;
		
		// calculate distance
		float d = direction.magnitude;
		
		float initSpeed = Mathf.Sqrt(2 * mu * g * d);
		
		// set start velocity
		Vector3 v = direction.normalized * initSpeed;

		Vector3 spinForce = spinForceMag * Vector3.right / myRigidbody.mass;
		Vector3 frict = - v.normalized * friction * Physics.gravity.magnitude;

		Vector3 point = myTransform.position;

		for(int i = 0; i < maxIters && v.magnitude/initSpeed > convFact; i++)
		{
			// Each step is a constant-acceleration update of the position, using the side and
			// friction accelerations.
			point += v * predictionTimestep + 0.5f * (spinForce + frict) * predictionTimestep * predictionTimestep;
			v += (spinForce + frict) * predictionTimestep;
			
			if(v.z > 0)
				v.z = 0;

			// The friction direction is recomputed from the new velocity before the next step.
			frict = - v.normalized * friction * Physics.gravity.magnitude;
		}

		return point;
	}

}
