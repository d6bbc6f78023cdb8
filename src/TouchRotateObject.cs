using UnityEngine;

public class TouchRotateObject : MonoBehaviour
{
    [Header("Rotation Settings")]
    public float rotationSpeed = 100f; // Adjust this for faster/slower rotation

    private Vector3 previousMousePosition;
    private bool isDragging = false;

    void Update()
    {
        // Handle touch input (for mobile devices)
        if (Input.touchSupported && Input.touchCount > 0)
        {
            HandleTouchInput();
        }
        else
        {
            HandleMouseInput();
        }
    }

    void HandleMouseInput()
    {
        // When mouse button is pressed, start dragging
        if (Input.GetMouseButtonDown(0)) // 0 = left mouse button
        {
            isDragging = true;
            previousMousePosition = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0)) // Stop dragging when released
        {
            isDragging = false;
        }

        // If dragging, calculate mouse delta and rotate object
        if (isDragging)
        {
            // Mouse positions are in pixels, so this is the movement since the previous frame.
            Vector3 deltaMousePosition = Input.mousePosition - previousMousePosition;

            RotateObject(deltaMousePosition.x, deltaMousePosition.y);

            // Update previous mouse position
            previousMousePosition = Input.mousePosition;
        }
    }

    void HandleTouchInput()
    {
        // Get the first touch (ignores multiple touches)
        Touch touch = Input.GetTouch(0);

        // Detect when the touch is moving (dragging)
        if (touch.phase == TouchPhase.Moved)
        {
            // Get the delta position (change in touch position)
            Vector2 touchDelta = touch.deltaPosition;

            RotateObject(touchDelta.x, touchDelta.y);
        }
    }

    void RotateObject(float deltaX, float deltaY)
    {
        // Rotate around the Y axis based on horizontal input
        transform.Rotate(Vector3.up, -deltaX * rotationSpeed * Time.deltaTime, Space.World);

        // Rotate around the X axis based on vertical input
        transform.Rotate(Vector3.right, deltaY * rotationSpeed * Time.deltaTime, Space.World);
    }
}
