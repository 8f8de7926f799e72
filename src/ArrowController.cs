/*
 * Drives a flat ground arrow whose head, body and extension sprite follow a target point around an
 * origin. Init runs once, from Awake or the first PointTo, and shifts the transform forward by
 * half the body length before taking that position as the origin. PointTo rotates the arrow about
 * Y and resizes the body and head from the clamped distance. magnitude maps that distance to 0..1,
 * and the two world-position methods convert between arrow space and world space through it.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {
	
	public Vector3 origin { get; private set; }
	public Vector3 pointingTo { get; private set; }
	public float magnitude { get {
		// Clamps to [minDistance, maxDistance] and normalises, so with min 1 and max 5 a distance
		// of 3 gives 0.5.
		float distance = Mathf.Clamp(Vector3.Distance(pointingTo, origin), minDistance, maxDistance);
		return (distance - minDistance) / (maxDistance - minDistance);
	}}
	
	const float maxScale = 14;
	private Transform myTransform_;
	private Transform myTransform { get {
		if (myTransform_ == null) myTransform_ = transform;
		return myTransform_;
	}}
	
	/// <summary>
	/// Keeps the arrow's direction and places the point at the same fraction of the world range,
	/// unclamped at the far end only by magnitude.
	/// </summary>
	public Vector3 worldPosition(float minDistanceInWorld, float maxDistanceInWorld) {
		Vector3 toTarget = pointingTo - origin;
		toTarget.Normalize();
		return origin + toTarget * Mathf.Lerp(minDistanceInWorld, maxDistanceInWorld, magnitude);
	}
	
	public Vector3 worldPositionToArrowPosition(Vector3 worldPosition, float minDistanceWorld, float maxDistanceWorld) {
		// Discount y-axis
		worldPosition.y = origin.y;

		Vector3 toTarget = worldPosition - origin;
		float distance = Vector3.Distance(origin, worldPosition);
		// The factor is not clamped. With world range 2..10, distance 6 gives 0.5, which is 3 on
		// an arrow range of 1..5.
		float factor = (distance - minDistanceWorld) / (maxDistanceWorld - minDistanceWorld);
		float arrowDistance = factor * (maxDistance - minDistance) + minDistance;
		return (origin + arrowDistance * toTarget.normalized);
	}
	
	private Transform head;
	private Transform body;
	public float minDistance;
	public float maxDistance;
	public float extensionSpriteHeight = 320;
	public float magnitudeForTakeOut = 0.9f;
	public float minMagnitude = 0.05f;
	public UISprite extensionSprite;
	private float pointerScale;
	
	public HitSlider slider;
	
	public static ArrowController Instance() {
		return GameObject.Find ("Arrow").GetComponent<ArrowController>();
	}

	public void Hide(bool hide) {
        head.GetComponent<Renderer>().enabled = !hide;
        body.GetComponent<Renderer>().enabled = !hide;
		extensionSprite.cachedGameObject.SetActive(!hide);
	}

	public void SetColor(Color color) {
		// Alpha is always forced to 0.25, whatever the caller passes.
		color.a = 0.25f;
		body.GetComponent<Renderer>().material.SetColor("_TintColor", color);
		head.GetComponent<Renderer>().material.SetColor("_TintColor", color);
	}

	public void SetOrigin(Vector3 origin) {
		this.origin = origin;
		// Re-aims at the stored target so the rotation and length are recomputed against the new
		// origin.
		PointTo(pointingTo);
		myTransform.position = origin;
	}

	private void Awake() {
		Init();
		PointToIdle();
	}
	
	bool initialized;
	private void Init () {
		// Runs once, so PointTo can safely call it before or after Awake.
		if (initialized) return;
		pointerScale = 1;
		// pointerScale becomes the product of the line lengths of every active look and later
		// scales the extension sprite height.
		foreach (BoccePropertyType bPropType in System.Enum.GetValues(typeof(BoccePropertyType))) {
			ProtoModels.CharacterLookProperty lookProp = GGPlayerSettings.instance.BoccePropertyForType(bPropType);
			Debug.Log(lookProp.activeIndex);
			BocceModelConfig.ModelLook look = BocceModelConfig.instance.bocceModels[(int)bPropType].GetModelLook(lookProp.activeIndex);
			pointerScale *= look.lineLength;
		}
		head = transform.Find("ArrowHead");
		body = transform.Find("ArrowBody");
		
		myTransform.position += new Vector3(0, 0, body.localScale.z * 0.5f);
		
		origin = myTransform.position;
		
		Hide(true);
		initialized = true;
	}
	
	public void PointToIdle() {
		PointTo(origin - new Vector3(0, 0, minDistance));
	}
	
	public Vector3 IdlePosition() {
		return origin - new Vector3(0, 0, minDistance);
	}
	
	public void PointTo(Vector3 point) {
		Init();
		this.pointingTo = point;
		// The raw point is stored, but the aim uses it flattened to the origin's height.
		point.y = origin.y;
		Vector3 toTarget = point - origin;
		
		// Vector3.Angle is unsigned, so the sign of x picks the left or right rotation.
		var angle = Vector3.Angle(Vector3.forward, toTarget) * Mathf.Sign(toTarget.x);
		
		myTransform.rotation = Quaternion.Euler(0, angle, 0);
		float distance = Mathf.Clamp(Vector3.Distance(point, origin), minDistance, maxDistance);
		
		Vector3 bodyScale = body.localScale;
		// The body fills the distance minus the head, and the head's centre sits half its length
		// back, so its tip lands exactly at the distance.
		bodyScale.z = distance - head.localScale.z;
		body.localScale = bodyScale;
        Vector2 texScale = body.GetComponent<Renderer>().material.mainTextureScale;
		// Matching the texture's y-scale to the body length keeps the texture tiling instead of
		// stretching.
		texScale.y = body.localScale.z;
        body.GetComponent<Renderer>().material.mainTextureScale = texScale;
		
		Vector3 bodyPosition = body.localPosition;
		bodyPosition.z = bodyScale.z * 0.5f;
		body.localPosition = bodyPosition;
		
		Vector3 headPosition = head.localPosition;
		headPosition.z = distance - head.localScale.z * 0.5f;
		head.localPosition = headPosition;
		
		extensionSprite.height = Mathf.RoundToInt(extensionSpriteHeight * pointerScale);
	}
	
	public void HideExtension(bool hide) {
		extensionSprite.cachedGameObject.SetActive(!hide);
	}
}
