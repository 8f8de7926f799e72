/*
 * Drives the main camera during a throw. While following, each physics step tilts the camera
 * toward a fixed look-at point once the ground point at the view's centre passes maxCameraLookAt.
 * It also keeps the camera minDistance ahead of the ball in z until the ball passes ballStop.
 * Awake records the starting pose, which the camera can snap back to, or glide back to after a
 * one-second delay through a MoveFromTo whose completion fires a one-shot callback.
 */
using UnityEngine;
using System.Collections;

public class CameraBehaviour : MonoBehaviour
{
    private bool moveCam;
    private Transform ballTransform;
    public float smoothTime = 0.3F;
    public float ballStop = -7.0f;
    public float maxCameraLookAt = -14.0f;
    public float cameraLookAt = -14.0f;
    public float minDistance = 2.0f;
    public float cameraRotSpeed = 2.0f; //the speed the camera pivots when in pivot mode

    private Vector3 initialPosition;
    private Quaternion initialRotation;

    Plane floor;

    private MoveFromTo move = new MoveFromTo();
    private MoveFromTo.MoveCompleteDelegate onMoveToInitialDoneDelegate;

    void Awake()
    {
        initialPosition = transform.position;
        initialRotation = transform.rotation;
        move.onMoveDone += OnMoveToInitialDone;
        floor = new Plane(Vector3.up, Vector3.zero);
    }

    void OnMoveToInitialDone()
    {
        if(onMoveToInitialDoneDelegate != null)
        {
            onMoveToInitialDoneDelegate();
        }
        // Cleared after firing so the callback runs only once per MoveToInitialPosition call.
        onMoveToInitialDoneDelegate = null;
    }

    public static CameraBehaviour Instance()
    {
        return GameObject.Find("Main Camera").GetComponent<CameraBehaviour>();
    }

    public void Follow(Transform transform)
    {
        ballTransform = transform;
        moveCam = true;
    }

    public void StopFollowingAndReset()
    {
        moveCam = false;
        this.transform.position = initialPosition;
        this.transform.rotation = initialRotation;
    }

    public void StopFollowing()
    {
        moveCam = false;
    }

    //animate cam back to initial position (and fire the onDone when finished)
    public void MoveToInitialPosition(MoveFromTo.MoveCompleteDelegate onDone)
    {
        moveCam = false;
        onMoveToInitialDoneDelegate = onDone;
        StartCoroutine(DelayAndExecute(1.0f, () =>
        {
            // At a speed of 30 the glide lasts the distance divided by 30 seconds; for example, 15
            // units take 0.5 seconds.
            move.Move(transform, transform.position, initialPosition, 30.0f);
        }));
    }

    //a simple delay
    public IEnumerator DelayAndExecute(float delay, MoveFromTo.MoveCompleteDelegate d)
    {
        yield return new WaitForSeconds(delay);
        d();
    }

    private void moveCamera()
    {
        //pivot/tilt the camera if thrown ball is beyond maxCameraLookAt
        Ray ray = GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.5f));
        float dist = 0;

        if (floor.Raycast(ray, out dist))
        {
            if (ray.GetPoint(dist).z <= this.maxCameraLookAt)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.forward * this.maxCameraLookAt - transform.position, Vector3.up), Time.fixedDeltaTime * this.cameraRotSpeed);
            }
        }

        // Past ballStop the camera stops translating, although the tilt above still applies.
        if (ballTransform.position.z < ballStop) { return; }

        if (Mathf.Abs(ballTransform.position.z - transform.position.z) < minDistance) { return; }

        // The camera's z is set to the ball's z plus minDistance, with x and y unchanged.
        transform.position = new Vector3(transform.position.x, transform.position.y, ballTransform.position.z + minDistance);
    }

    private void moveToOriginal()
    {
        transform.position = Vector3.Slerp(transform.position, initialPosition, Time.deltaTime);
    }

    void FixedUpdate()
    {
        if (moveCam)
        {
            moveCamera();
        }

        // Runs even when not following; inside FixedUpdate, Time.deltaTime returns the fixed step.
        move.Update();
    }

    public bool IsMoving()
    {
        return moveCam;
    }
}
