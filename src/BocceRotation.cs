/*
 * Spins the object about rotationAxis at angularVelocity degrees per second, accumulating the
 * angle and overwriting its local rotation every frame.
 */
using UnityEngine;

public class BocceRotation : MonoBehaviour
{
    private float angle;
    public Vector3 rotationAxis = Vector3.forward;
    public Vector3 rotationPivot = Vector3.zero;
    public float angularVelocity = 90f;
	
    private void Update()
    {
        angle += this.angularVelocity * Time.deltaTime;
        this.transform.localRotation = Quaternion.AngleAxis(this.angle, this.rotationAxis);
    }
}
