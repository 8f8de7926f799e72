/*
 * Runs one curling stone. Init colours the arrows, builds the stone's look, sets its mass and adds
 * the physics component chosen by physicsType; that component then applies forces each physics
 * step. Throws go through ThrowBallToPosition to that component. A collision with anything that is
 * not the floor clears the spin and plays a hit sound scaled by speed; a collision with anything
 * that is neither floor nor another stone takes the stone out of play. SavePrevousState and
 * ReturnToPreviousState keep a snapshot of position and in-game flag, and RemoteStoneUpdate
 * applies a snapshot received over the network.
 */
using UnityEngine;
using System.Collections;

using GGKit;
using PCore;
using G = GameGlobals;

public class CStone : MonoBehaviour
{
	/// <summary>
	/// Init picks which physics component to add from this value.
	/// </summary>
	public enum PhysicsType	{SpinAndFrict, SpinAsSpring, FrictConstInXZ, ForceAdjustOnFly};
	/// <summary>
	/// A snapshot used by SavePrevousState and ReturnToPreviousState, and overwritten by remote
	/// updates.
	/// </summary>
	public struct State
	{
		public Vector3		position;
		public		bool		isInGame;
	}

	/// <summary>
	/// Stores the inputs of the most recent ThrowBallToPosition call, unconverted.
	/// </summary>
	public struct ThrowData
	{
		public	Vector3		finalPosWithoutSpin;
		public	float		spinDisplacement;		
	}

	public	State		previousState {get; protected set;}

	public Transform arrow;
	public Transform rotArrow;
	public CurlingStoneLookAssembler lookAssembler;
	
	// Physics
	protected		Rigidbody					myRigidbody;
	protected		Transform					myTransform;

	/// <summary>
	/// minVelocity is handed to the physics component as its stop speed. minStoneVelocity is used
	/// by isStill and as the silent end of the rolling-sound volume.
	/// </summary>
	public float minVelocity;

	public        float        minStoneVelocity = 0.01f;
	public		  float		   friction = 0.5f;

	// Related to sound
	public AudioClip hitSound;
	public AudioClip rolingSound;

	/// <summary>
	/// Hit speed is mapped linearly onto the volume range. With the defaults, a speed of 50.5 gives
	/// a volume of 0.5.
	/// </summary>
	public	float		minHitSoundVelocity = 1;
	public	float		maxHitSoundVelocity = 100f;
	public	float		minHitSoundVolume = 0;
	public	float		maxHitSoundVolume = 1;

	protected 		CMatchController match;

	AudioSource				audioSource_ = null;  

	/// <summary>
	/// The AudioSource is looked up lazily. If there is none, every access repeats the lookup and
	/// returns null.
	/// </summary>
	public AudioSource cachedAudioSource
	{
		get
		{
			if(audioSource_ == null)
			{
				audioSource_ = GetComponent<AudioSource>();
			}
			return audioSource_;
		}
	}

	/// <summary>
	/// Playing a sound replaces whatever clip is playing, so a hit sound cuts off the rolling loop.
	/// </summary>
	public	void	PlaySound(AudioClip sound, bool looped = false, float volume = 1f)
	{
		if(sound == null || cachedAudioSource == null)
			return;
		
		cachedAudioSource.loop = looped;
		cachedAudioSource.clip = sound; 
		cachedAudioSource.volume = volume;
		cachedAudioSource.Play();
	}

	public	void	StopSound()
	{
		if(cachedAudioSource == null)
			return;

		cachedAudioSource.Stop ();
		cachedAudioSource.clip = null;
	}

	public	PhysicsType	physicsType;
	
	CStonePhysicsBase		physicsBase;
	 
	
	float					radius_;

	public float radius
	{
		get { return radius_; }
		protected set { radius_ = value; }
	}

	public	bool				isHit = false;

	public int playerTag {
		get;
		set;
	}

	public bool isInGame = true;
	public ThrowData lastThrow = new ThrowData();

	public float minStoneVelocityForSound = 2f;


	/// <summary>
	/// Init must run before any method that uses myRigidbody or physicsBase.
	/// </summary>
	public void Init(CMatchController match, int playerTag, Color playerColor, int lookIndex = 0, float specifiedMass = 0)
	{
		this.match = match;

		rotArrow.gameObject.SetActive(false);
		arrow.gameObject.SetActive(false);
		
		rotArrow.GetComponent<Renderer>().material.color = playerColor;
		// The direction arrow is drawn 25% darker than the player colour.
		arrow.GetComponent<Renderer>().material.SetColor("_Color", Color.Lerp(playerColor, Color.black, 0.25f));

		myRigidbody = GetComponent<Rigidbody>();
		myTransform = transform;

		this.playerTag = playerTag;

		BocceModelConfig.instance.CreateBocce(lookAssembler);
		float	mass = 0;
		// The mass is the sum of the part weights for lookIndex. A specifiedMass of 0 keeps that
		// sum; any other value replaces it.
		foreach(BocceModelConfig.BoccePart part in BocceModelConfig.instance.bocceModels)
		{
			part.ApplyLook(lookAssembler, lookIndex);
			mass += part.GetModelLook(lookIndex).weight;
		}
		if (specifiedMass == 0)
			myRigidbody.mass = mass;
		else
			myRigidbody.mass = specifiedMass;
		
		SetColor(playerColor);

		// Each call to Init adds a fresh physics component to the GameObject.
		switch(physicsType)
		{
			case PhysicsType.SpinAndFrict:
				physicsBase = gameObject.AddComponent<CStonePhysicsSpinAndFrict>();
				break;
			case PhysicsType.SpinAsSpring:
				physicsBase = gameObject.AddComponent<CStonePhysicsSpinAsSpring>();
				break;
			case PhysicsType.FrictConstInXZ:
				physicsBase = gameObject.AddComponent<CStonePhysicsFrictConstXZ>();
				break;
			default:
				break;
		}

		physicsBase.Init(minVelocity, friction, this);

		// The marker arrow component is optional and is initialised with the camera transform only
		// when it is present.
		StoneMarkerArrow markerArrow = arrow.GetComponent<StoneMarkerArrow>();
		Debug.Log("Marker arrow " + markerArrow);
		if(markerArrow != null)
		{
			Debug.Log("Marker arrow INITIALIZED");
			markerArrow.Init(match.ui.camBeh.transform);
		}
	}

	public	void		SavePrevousState()
	{
		State	newState = new State();
		newState.isInGame = isInGame;
		newState.position = position;
		previousState = newState;
	}

	/// <summary>
	/// A stone restored as out of play becomes kinematic without gravity. A stone restored as in
	/// play has its velocity cleared.
	/// </summary>
	public	void		ReturnToPreviousState()
	{
		gameObject.SetActive(previousState.isInGame);

		myRigidbody.isKinematic = !previousState.isInGame;
		myRigidbody.useGravity = previousState.isInGame;
		isInGame = previousState.isInGame;

		myTransform.position = previousState.position;
		if(!myRigidbody.isKinematic)
			myRigidbody.velocity = Vector3.zero;
	}

	public Vector3 position 
	{
		get { return myTransform.position; }
	}

	public void SetColor(Color col)
	{
		lookAssembler.SetColor (col);
	}

	public void OnStoneThrown()
	{
		match.OnStoneThrown(this);
	}

	public void ThrowBallToPosition(Vector3 position, float spinx)
	{
		lastThrow.finalPosWithoutSpin = position;
		lastThrow.spinDisplacement = spinx;

		rotArrow.gameObject.SetActive(false);
		
		physicsBase.ThrowBallToPosition (position, spinx);
		PlaySound (rolingSound, true);
	}
	
	/// <summary>
	/// Being kinematic makes PhysicsUpdate in the physics component return early, so the stone
	/// stays where it is placed.
	/// </summary>
	public void ResetPositionTo(Vector3 position)
	{
		myRigidbody.useGravity = false;
		myRigidbody.isKinematic = true;
		
		physicsBase.SetSpinForce(0);
		
		Debug.Log("ResetPosition spinx = 0");

		myTransform.position = position;
	}
	
	/// <summary>
	/// Reading this property has a side effect: when speed is at or below minStoneVelocity, it
	/// stops the rolling sound.
	/// </summary>
	public bool isStill
	{
		get
		{
			var stillRet = myRigidbody.velocity.magnitude <= minStoneVelocity;

			if(stillRet && cachedAudioSource.clip == rolingSound)
				StopSound();


			return stillRet;
		}
	}

	void Update()
	{
		if(cachedAudioSource.loop && cachedAudioSource.clip == rolingSound)
		{
			// Volume rises from 0 at minStoneVelocity to 1 at minStoneVelocityForSound. With the
			// defaults 0.01 and 2, a speed of 1.005 gives a volume of 0.5.
			cachedAudioSource.volume = Mathf.InverseLerp(minStoneVelocity, minStoneVelocityForSound, myRigidbody.velocity.magnitude);
		}
	}

	public void RemoveFromPlay()
	{
		Debug.Log("Removed from play");
		isInGame = false;
		myRigidbody.isKinematic = true;
		myRigidbody.useGravity = false;
		
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Stones that are out of play ignore all collisions.
	/// </summary>
	void OnCollisionEnter(Collision col)
	{
		if(!isInGame)
			return;

		// Any contact other than the floor zeroes the spin, so the stone stops curling after an
		// impact.
		if(col.gameObject.tag != "Floor")
		{
			physicsBase.SetSpinForce(0f);

			float hitVelocity = myRigidbody.velocity.magnitude;
			if(hitVelocity > minHitSoundVelocity)
			{
				Debug.Log("Velocity " + myRigidbody.velocity.sqrMagnitude);

				float volume = Mathf.Lerp(minHitSoundVolume, maxHitSoundVolume, Mathf.InverseLerp(minHitSoundVelocity, maxHitSoundVelocity, hitVelocity));
				PlaySound(hitSound, false, volume);
			}

			isHit = true;
		}

		// A contact with anything that is neither floor nor stone deactivates this stone and takes
		// it out of play.
		if(col.gameObject.tag != "Floor" && col.gameObject.tag != "Stone")
		{
			RemoveFromPlay();
		}
	}

	/// <summary>
	/// The GameObject is activated first because Unity cannot start a coroutine on an inactive
	/// object.
	/// </summary>
	public void RemoteStoneUpdate(StoneData stone)
	{
		gameObject.SetActive (true);
		
		StartCoroutine(DoRemoteStoneUpdate(stone));		
	}

	/// <summary>
	/// If the stone is kinematic and the update says it is out of play, only its visibility
	/// changes. Otherwise physics is switched on and the coroutine waits one physics step, so the
	/// velocity below lands on a dynamic body.
	/// </summary>
	private	IEnumerator		DoRemoteStoneUpdate(StoneData stone)
	{
		if(myRigidbody.isKinematic)
		{
			if(!stone.isInGame)
			{
				gameObject.SetActive(stone.isEnabled);
				yield break;
			}

			myRigidbody.isKinematic = false;
			myRigidbody.useGravity = true;
			yield return new WaitForFixedUpdate();
		}
		

		
		myTransform.position = stone.stonePosition;

		if(!myRigidbody.isKinematic)
			myRigidbody.velocity = stone.stoneVelocity;

		// The stone is stored under the other tag of the received one, as given by
		// match.OtherPlayerTag.
		playerTag = match.OtherPlayerTag(stone.playerTag);
	
		isInGame = stone.isInGame;
		previousState = new State()
		{
			isInGame = stone.previousIsInGame,
			position = stone.previousPosition
		};

		// Stones that left play go back to kinematic without gravity, matching RemoveFromPlay.
		if(!myRigidbody.isKinematic && !stone.isInGame)
		{
			myRigidbody.isKinematic = true;
			myRigidbody.useGravity = false;
		}
				
		gameObject.SetActive (stone.isEnabled);
	}


}
