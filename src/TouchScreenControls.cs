/*
 * Rotates a target by a one-finger or left-mouse drag, and eases it back to its Start rotation
 * after input stops for a while. Each frame HandleInput starts, continues or ends a drag. While
 * dragging, DragRotate turns the frame-to-frame delta into a capped, smoothed velocity that is
 * applied about the world up and right axes. With no drag active, an idle timer runs, and once it
 * reaches idleDelay the object is slerped toward startRotation every frame.
 */
using UnityEngine;

public class TouchScreenControls : MonoBehaviour
{
    [Header("Target")]
    public Transform objectToRotate;

    [Header("Rotation Settings")]
    public float rotationSpeed = 0.25f;
    public float maxRotationSpeed = 8f;
    public float acceleration = 12f;

    [Header("Return To Start")]
    public float idleDelay = 2f;
    public float returnSpeed = 2f;

    [Header("State")]
    public bool isIdle = true;

    private Quaternion startRotation;

    private Vector2 lastInputPosition;
    private Vector2 currentVelocity;

    private float idleTimer;
    private bool isDragging;

    private void Start()
    {
        if (objectToRotate == null)
            objectToRotate = transform;

        startRotation = objectToRotate.rotation;
    }

    private void Update()
    {
        HandleInput();

        if (!isDragging)
        {
            // The timer is reset only by StartDrag and EndDrag, so with idleDelay 2 the return
            // begins two seconds after release.
            idleTimer += Time.deltaTime;

            if (idleTimer >= idleDelay)
            {
                isIdle = true;
                ReturnToStartRotation();
            }
        }
    }

    private void HandleInput()
    {
        bool inputHeld = false;
        Vector2 inputPosition = Vector2.zero;

        // Mobile touch input
        if (Input.touchCount > 0)
        {
            // Only the first touch is read.
            Touch touch = Input.GetTouch(0);
            inputPosition = touch.position;

            // Began only starts the drag, so rotation waits for the first Moved or Stationary
            // frame, measured from the touch-down position.
            if (touch.phase == TouchPhase.Began)
            {
                StartDrag(inputPosition);
            }
            else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                inputHeld = true;
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                EndDrag();
            }
        }
        else
        {
            // Mouse fallback for editor testing
            inputPosition = Input.mousePosition;

            // On the mouse press frame the drag starts and also counts as held, but the delta is
            // zero, so no rotation happens yet.
            if (Input.GetMouseButtonDown(0))
            {
                StartDrag(inputPosition);
            }

            if (Input.GetMouseButton(0))
            {
                inputHeld = true;
            }

            if (Input.GetMouseButtonUp(0))
            {
                EndDrag();
            }
        }

        if (inputHeld && isDragging)
        {
            DragRotate(inputPosition);
        }
    }

    private void StartDrag(Vector2 inputPosition)
    {
        isDragging = true;
        isIdle = false;
        idleTimer = 0f;

        currentVelocity = Vector2.zero;
        lastInputPosition = inputPosition;
    }

    private void DragRotate(Vector2 inputPosition)
    {
        // The delta is in pixels per frame. A 20 px horizontal move with rotationSpeed 0.25 gives
        // a target of 5 degrees per frame, under the cap of 8. With acceleration 12 at 60 fps,
        // velocity climbs about 0.2 per frame, so it takes roughly 25 frames to reach 5.
        Vector2 deltaInput = inputPosition - lastInputPosition;
        lastInputPosition = inputPosition;

        Vector2 targetVelocity = deltaInput * rotationSpeed;

        // Clamp fast swipes so the shoe cannot spin uncontrolled
        targetVelocity = Vector2.ClampMagnitude(targetVelocity, maxRotationSpeed);

        // Gradual speed buildup/deceleration
        currentVelocity = Vector2.MoveTowards(
            currentVelocity,
            targetVelocity,
            acceleration * Time.deltaTime
        );

        // Horizontal swipe = left/right rotation
        objectToRotate.Rotate(Vector3.up, -currentVelocity.x, Space.World);

        // Vertical swipe = forward/back rotation
        objectToRotate.Rotate(Vector3.right, currentVelocity.y, Space.World);
    }

    private void EndDrag()
    {
        isDragging = false;
        idleTimer = 0f;
        currentVelocity = Vector2.zero;
    }

    /// <summary>
    /// Each frame closes a returnSpeed * deltaTime fraction of the gap, about 0.033 at 60 fps, so
    /// the motion eases out and gets ever closer to the start rotation.
    /// </summary>
    private void ReturnToStartRotation()
    {
        objectToRotate.rotation = Quaternion.Slerp(
            objectToRotate.rotation,
            startRotation,
            returnSpeed * Time.deltaTime
        );
    }

    /// <summary>
    /// Makes the current pose the rest rotation that the idle return aims for.
    /// </summary>
    public void ResetStartRotation()
    {
        startRotation = objectToRotate.rotation;
    }
}
