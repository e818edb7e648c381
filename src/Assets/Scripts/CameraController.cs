/*
 * Turns the camera toward the object tagged Basketball while tracking is on, and eases it back to
 * the rotation it had at Start once tracking is off. setMovementStatus(true) finds the ball and
 * enables tracking. setMovementStatus(false) stops tracking and starts the return. Update then
 * moves the camera one slerp step per frame for whichever mode is active.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

    public Quaternion firstRotation;

    bool isCameraMovement, isCameraLerp;
    GameObject basketballObject;

    void Start()
    {
        firstRotation = transform.rotation;
    }

    void Update()
    {
        if (isCameraMovement)
        {
            setCameraMovement();
        }

        if (isCameraLerp)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, firstRotation, Time.deltaTime * 2);

            // Each slerp step only covers part of the remaining gap, but Unity's Quaternion
            // equality allows a small tolerance, so the return does end.
            if (transform.rotation == firstRotation)
            {
                isCameraLerp = false;
            }
        }
    }

    void setCameraMovement()
    {
        if (basketballObject == null)
        {
            return;
        }
        Vector3 pointRot = basketballObject.transform.position - transform.position;
        Quaternion lookRot = Quaternion.LookRotation(pointRot);

        // The camera only turns once the ball is more than 22 degrees off its forward axis, which
        // leaves a dead zone where it holds still.
        if (Vector3.Angle(pointRot, transform.forward) > 22)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * 1.5f);
        }
    }

    void resetDir()
    {
        isCameraLerp = true;
        isCameraMovement = false;
    }

    public void setMovementStatus(bool _status)
    {
        if (!_status)
        {
            resetDir();
            return;
        }

        // This lookup runs once per activation, so a ball spawned later is only found on the next
        // setMovementStatus(true).
        basketballObject = GameObject.FindGameObjectWithTag("Basketball");
        isCameraMovement = _status;
    }
}
