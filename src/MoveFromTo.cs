/*
 * Moves a transform linearly from start to end at a given speed, advanced by external Update
 * calls, and raises onMoveDone once when the move completes.
 */
using UnityEngine;

public class MoveFromTo
{
    public Vector3 end { get; private set; }
    public Transform transform;
    private bool shouldMove = false;
    public float minDistance = 0.01f;

    private Vector3 start;
    private float time;
    private float timeMult;

    public delegate void MoveCompleteDelegate();
    public event MoveCompleteDelegate onMoveDone;

    public void Update()
    {
        if (!shouldMove) { return; }

        time += Time.deltaTime * timeMult;

        // Lerp clamps progress at 1, so the final step lands exactly on end.
        transform.position = Vector3.Lerp(start, end, time);

        if (time >= 1.0f)
        {
            shouldMove = false;

            if(onMoveDone != null)
            {
                onMoveDone();
            }
        }
    }

    public void Move(Transform transform, Vector3 start, Vector3 end, float speed)
    {
        this.transform = transform;
        this.start = start;
        this.end = end;

        float distance = (start - end).magnitude;
        // Moves shorter than minDistance finish at once, which also avoids dividing by a near-zero
        // distance.
        if (distance < minDistance)
        {
            transform.position = end;
            if(onMoveDone != null)
            {
                onMoveDone();
            }
            return;
        }
        
        // Converts speed into progress per second; a distance of 15 at speed 30 gives 2, so time
        // reaches 1 after 0.5 seconds.
        this.timeMult = speed / distance;
        shouldMove = true;
        this.time = 0.0f;
    }
}
