/*
 * Turns this object smoothly toward the camera. Each T key press advances one step, and auto mode
 * keeps stepping every frame. rotaalign, invoked bootRotaSetup seconds after Start, turns auto
 * mode on, and it stays on until the object faces the camera within 0.1 degrees.
 */
using UnityEngine;
using UnityEngine.UI;

public class lookatCamer : MonoBehaviour
{
    public Camera mainCamera;
    public float rotationSpeed = 5f;
    public bool triggerauto;
    public Text autoAlignShoe;
    public float bootRotaSetup;


    void Start()
    {
        Invoke("rotaalign", bootRotaSetup);
    }

    void Update()
    {
        if (mainCamera != null && (Input.GetKeyDown(KeyCode.T) || triggerauto == true))
        {
            Vector3 direction = mainCamera.transform.position - transform.position;

            if (direction != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(direction);
                transform.rotation = Quaternion.Slerp(
                    transform.rotation,
                    targetRotation,
                    rotationSpeed * Time.deltaTime
                );

                // Auto mode turns off once the object is within 0.1 degrees of the camera
                // direction.
                triggerauto = Quaternion.Angle(transform.rotation, targetRotation) > 0.1f;
            }
        }
    }
    public void rotaalign()
    {
        triggerauto = true;
        Debug.Log("AUTO SET UP");
        // Cancels every pending Invoke on this component, not just this one.
        CancelInvoke();
        
    }

}
