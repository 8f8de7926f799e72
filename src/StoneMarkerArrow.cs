/*
 * Bobbing marker arrow: each frame it turns to face the camera passed to Init and moves along its
 * local forward axis around its start position.
 */
using UnityEngine;

public class StoneMarkerArrow : MonoBehaviour
{
	private float time;
	public float frequency;
	public float amplitude;
	private Transform mainCamera;
	private Vector3 localPosOnStart;
	private Vector3 localScaleOnStart;
	private Transform transform_;
	protected Transform cachedTransform
	{
		get
		{
			if(transform_==null)
				transform_=transform;
			return transform_;
		}
	}

	public void Init( Transform mainCamera )
	{
		this.mainCamera=mainCamera;
	}

	void Start()
	{
		localPosOnStart=cachedTransform.localPosition;
		localScaleOnStart=cachedTransform.localScale;
	}

	void Update()
	{
		time+=Time.deltaTime;
		cachedTransform.rotation=Quaternion.LookRotation( Vector3Ex.OnGround(mainCamera.position - cachedTransform.position), Vector3.down );
		// The offset is sin(2π·frequency·time)·amplitude; with frequency 2 and amplitude 0.1, it
		// peaks at 0.1 when time is 0.125 s.
		cachedTransform.localPosition=localPosOnStart+Vector3.forward*Mathf.Sin(frequency*Mathf.PI*2.0f*time)*amplitude;
		cachedTransform.localScale=localScaleOnStart;
	}
}
