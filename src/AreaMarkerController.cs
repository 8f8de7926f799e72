/*
 * A scene marker that starts with its renderer hidden. It can be moved to an origin at its current
 * height, scaled horizontally by a distance, and tinted while keeping the material's existing
 * alpha.
 */
using UnityEngine;

public class AreaMarkerController : MonoBehaviour
{
	private Transform myTransform;

	public static AreaMarkerController Instance()
	{
        return GameObject.Find("AreaMarker").GetComponent<AreaMarkerController>();
    }
	
	void Awake () 
	{
		myTransform = transform;
		Hide(true);
	}

	public void SetOrigin(Vector3 origin)
    {
		origin.y = myTransform.position.y; //keep y the same (in case it has been changed since the height is constant)
        myTransform.position = origin;
	}

    public void pointTo(Vector3 position)
    {
        SetDistance(Vector3.Distance(position, myTransform.position));
	}

	public void SetDistance(float distance) 
	{
    	Vector3 v = myTransform.localScale;
    	// Both x and z become twice the distance while y is left as it is, so a distance of 3
    	// gives a localScale of (6, y, 6).
    	v.z = v.x = 2 * distance;
    	myTransform.localScale = v;
	}

    public void Hide(bool hide)
    {
        GetComponent<Renderer>().enabled = !hide;
    }

    public void SetColor(Color color)
    {
        color.a = GetComponent<Renderer>().material.GetColor("_TintColor").a;
        GetComponent<Renderer>().material.SetColor("_TintColor", color);
    }

	public float Distance(Vector3 position)
	{
		return Vector3Ex.HorizontalDistance(position, myTransform.position);
    }
}
