/*
 * Horizontal slider whose thumb position maps to a spin value from -1 to 1 across the container's
 * top edge. Touches move the thumb. Each frame, Update rotates and mirrors the spin sprite by that
 * value and switches the side lights when the spin's sign changes. Show centers the thumb, so spin
 * starts at zero.
 */
using UnityEngine;

public class SpinSlider : MonoBehaviour
{
	public float spin
	{
		get
		{
			Vector3 pos = target.cachedTransform.position;
			Vector3[] corners=container.worldCorners;
			Vector3 containerLeft=corners[1];
			Vector3 containerRight=corners[2];
			// corners[1] and [2] are NGUI's top-left and top-right world corners, and Min/Max
			// keeps the span ordered. With edges 0 and 2, a thumb at 1.5 gives InverseLerp 0.75
			// and spin 0.5; a thumb at 1.02 gives 0.02, which is under the default threshold 0.05,
			// so spin is 0.
			float localSpin=Mathf.Lerp(-1.0f,1.0f,Mathf.InverseLerp(Mathf.Min(containerLeft.x,containerRight.x),Mathf.Max(containerLeft.x,containerRight.x),pos.x));
			if(Mathf.Abs(localSpin)<spinTreshold)
				localSpin=0.0f;
			return localSpin;
		}
		set
		{
			Vector3 pos = target.cachedTransform.position;
			Vector3[] corners=container.worldCorners;
			Vector3 containerLeft=corners[1];
			Vector3 containerRight=corners[2];
			float localSpin=Mathf.Clamp(value,-1.0f,1.0f);
			// This is the getter's inverse without the dead zone: spin 0.5 on edges 0 and 2 gives
			// x = 1.5.
			pos.x=Mathf.Lerp(Mathf.Min(containerLeft.x,containerRight.x),Mathf.Max(containerLeft.x,containerRight.x),(localSpin+1.0f)*0.5f);
			target.cachedTransform.position=pos;
		}
	}

	void OnPress( bool pressed )
	{
		if( pressed )
			AdjustThumbPosition();
	}

	void OnDrag( Vector2 delta )
	{
		AdjustThumbPosition();
	}

	public void Show()
	{
		visibility.SetActive( true );
		MoveToCenterPosition();
		leftLights.Show( lightsDuration, lightsMinAlpha, lightsMaxAlpha, Color.white );
		rightLights.Show( lightsDuration, lightsMinAlpha, lightsMaxAlpha, Color.white );
	}

	public void Hide()
	{
		visibility.SetActive( false );
	}

	public void MoveToCenterPosition()
	{
		Vector3 pos = target.cachedTransform.position;
		Vector3[] corners=container.worldCorners;
		Vector3 containerLeft=corners[1];
		Vector3 containerRight=corners[2];
		pos.x=MathEx.Avg( containerLeft.x, containerRight.x );
		target.cachedTransform.position=pos;
	}

	void AdjustThumbPosition()
	{
		Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint( UICamera.currentTouch.pos );
		Vector3 thumbPos=target.cachedTransform.position;
		Vector3[] corners=container.worldCorners;
		Vector3 containerLeft=corners[1];
		Vector3 containerRight=corners[2];
		// Only x follows the touch, clamped to the container span; y and z stay as they were.
		thumbPos.x=Mathf.Clamp(pos.x,Mathf.Min(containerLeft.x,containerRight.x),Mathf.Max(containerLeft.x,containerRight.x));
		target.cachedTransform.position=thumbPos;
	}

	void Update()
	{
		if(Mathf.Abs(spin)>0.0f)
		{
			Vector3 scale = spinSprite.cachedTransform.localScale;
			scale.x=Mathf.Sign(spin);
			spinSprite.cachedTransform.localScale=scale;
			// Each frame adds a rotation of up to spinMax degrees, scaled by the spin's magnitude
			// and opposite to its sign.
			spinSprite.cachedTransform.localRotation=spinSprite.cachedTransform.localRotation*Quaternion.AngleAxis(-Mathf.Sign(spin)*Mathf.Lerp(0.0f,spinMax,Mathf.Abs(spin)),Vector3.forward);
		}
		// displayedSpin holds the last handled sign, so the lights restart only when that sign
		// changes, not every frame.
		if(MathEx.SignWithZero(spin)!=MathEx.SignWithZero(displayedSpin))
		{
			displayedSpin=MathEx.SignWithZero(spin);
			if(displayedSpin>0.0f)
			{
				leftLights.Hide( lightsMinAlpha );
				rightLights.Show( lightsDuration, lightsMinAlpha, lightsMaxAlpha, activeColor );
			}
			else if(displayedSpin<0.0f)
			{
				rightLights.Hide( lightsMinAlpha );
				leftLights.Show( lightsDuration, lightsMinAlpha, lightsMaxAlpha, activeColor );
			}
			else
			{
				leftLights.Show( lightsDuration, lightsMinAlpha, lightsMaxAlpha, Color.white );
				rightLights.Show( lightsDuration, lightsMinAlpha, lightsMaxAlpha, Color.white );
			}
		}
	}

	public GameObject visibility;
	public UISprite target;
	public UIWidget container;
	public UISprite spinSprite;
	public SpinLights leftLights;
	public SpinLights rightLights;
	private float displayedSpin;
	public float spinMax=100.0f;
	public float lightsDuration=0.3f;
	public float lightsMinAlpha=0.2f;
	public float lightsMaxAlpha=1.0f;
	public float spinTreshold=0.05f;
	public Color activeColor=Color.green;
}
