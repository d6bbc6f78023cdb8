using UnityEngine;

public class ToggleGameObject : MonoBehaviour
{
    // Reference to the GameObject to toggle
    public GameObject objectToToggle;

    // Key to listen for the toggle action
    public KeyCode toggleKey = KeyCode.Space;

    void Update()
    {
        // Check if the toggle key has been pressed
        if (Input.GetKeyDown(toggleKey))
        {
            // Toggle the active state of the objectToToggle
            objectToToggle.SetActive(!objectToToggle.activeSelf);
        }
    }

    // Toggles the activeness of a GameObject based on an input key
}
