/*
 * Orbits the camera horizontally around a display ball each frame, using the selected display
 * entry for radius and height and aiming at that entry's look-at point. Choosing a property type
 * switches the entry, and while that entry has a ball transform the shared holder eases toward it.
 * OnEnable and ResetCamPosition fall back to the first entry, so the list must not be empty.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BocceCustomisationCamera : MonoBehaviour {

    /// <summary>
    /// Grows every frame without limit; it is only used through its cosine and sine, in degrees.
    /// </summary>
    public float rotAngle;
    public List<BocceDisplayPositions> camTransforms = new List<BocceDisplayPositions>();
    public Transform bocceHolder;

    public float rotSpeed = 10;
    private BocceDisplayPositions destination;

    public float positionLerpVelocity = 10;
    public float rotationLerpVelocity = 10;

    private void OnEnable() {
        destination = camTransforms[0];
    }

    void Update () {
        rotAngle += Time.deltaTime * rotSpeed;

        Transform ball = destination.bocceTransform != null ? destination.bocceTransform : bocceHolder;
        // The radius ignores height: an entry camera 3 units right and 4 forward of the ball gives
        // an orbit radius of 5.
        float distance = Vector3Ex.HorizontalDistance(destination.camTransform.position, ball.position);

        // The entry camera's y is added to ball.position.OnGround() rather than interpolated.
        Vector3 cameraPos = ball.position.OnGround() + new Vector3(
                Mathf.Cos(rotAngle * Mathf.Deg2Rad) * distance, destination.camTransform.position.y, Mathf.Sin(rotAngle * Mathf.Deg2Rad) * distance);
	
        transform.position = cameraPos;

        transform.rotation = Quaternion.LookRotation(destination.lookAtTransform.position - cameraPos);

        if (destination.bocceTransform != null) {
            // The factor is speed times frame time, so the holder closes a fraction of the
            // remaining gap each frame and slows as it nears the target.
            bocceHolder.position = Vector3.Lerp(bocceHolder.position, destination.bocceTransform.position, positionLerpVelocity * Time.deltaTime);
            bocceHolder.rotation = Quaternion.Lerp(bocceHolder.rotation, destination.bocceTransform.rotation, rotationLerpVelocity * Time.deltaTime);
        }
	}

    BocceDisplayPositions GetDisplayPositionForType(BoccePropertyType type) {
        foreach (BocceDisplayPositions destination in camTransforms) {
            if (destination.type == type) {
                return destination;
            }
        }
        return null;
    }

    /// <summary>
    /// The first match wins, and a type with no entry leaves the current destination unchanged.
    /// </summary>
    public void SetNewDestination(BoccePropertyType type) {
        foreach (BocceDisplayPositions dest in camTransforms) {
            if (dest.type == type) {
                destination = dest;
                break;
            }
        }
    }

    public void ResetCamPosition() {
        destination = camTransforms[0];
    }

    [System.Serializable]
    public class BocceDisplayPositions {
        public BoccePropertyType type;
        public Transform camTransform;
        public Transform lookAtTransform;
        public Transform bocceTransform;
    }
}
