/*
 * Turns orientation lines from a Uduino device into this object's rotation and shows the raw and
 * resulting values in UI. ReadIMU accepts lines of the form name/w/x/y/z and eases the local
 * rotation toward the parsed quaternion. It also sets the parent's world Euler angles to
 * rotationOffset, so the parent carries the alignment and the child carries the sensor motion.
 * rotationOffset is edited through three sliders, can be computed from the camera by
 * AutoAlignZAxisToScreenLeft, and is persisted with SaveOffsets and LoadOffsets.
 */
using UnityEngine;
using Uduino;
using UnityEngine.UI;
using System;
using TMPro;

public class ReceiveIMUValues : MonoBehaviour
{
    public Vector3 rotationOffset;
    public float speedFactor = 15f;
    public Vector3 RawRotation { get; private set; }
    public string navStarVersion;
    public string imuName = "r";
    public float lerpSpeed = 5f;
    /// <summary>
    /// Holds the last accepted target rotation. It starts at identity, so invalid data arriving
    /// before any valid line eases toward no rotation.
    /// </summary>
    private Quaternion previousRotation = Quaternion.identity;

    public Text wReadout, xReadout, yReadout, zReadout;
    public Image imageWRead, imageXRead, imageYRead, imageZRead;
    public Text xTransform, yTransform, zTransform;

    public Slider SliderX, SliderY, SliderZ;
    public Text XValue, YValue, ZValue;

    public Button cailbrationButton;
    public Image cailbrationError;

    public Button autoAlignButton;  // Add to the inspector to hook up in the Unity editor
    public Camera mainCamera;  // Assign this in the Unity editor

    private void Start()
    {
        InitializeSliders();
        LoadOffsets();

        if (autoAlignButton != null)
        {
            autoAlignButton.onClick.AddListener(AutoAlignZAxisToScreenLeft);
        }

        LoadOffsets();
    }

    #region Offset Management

    public void SaveOffsets()
    {
        PlayerPrefs.SetFloat("RotationOffsetX", rotationOffset.x);
        PlayerPrefs.SetFloat("RotationOffsetY", rotationOffset.y);
        PlayerPrefs.SetFloat("RotationOffsetZ", rotationOffset.z);
        PlayerPrefs.Save();
        Debug.Log("Local Offsets Saved");
    }

    public void LoadOffsets()
    {
        rotationOffset.x = PlayerPrefs.GetFloat("RotationOffsetX", 0);
        rotationOffset.y = PlayerPrefs.GetFloat("RotationOffsetY", 0);
        rotationOffset.z = PlayerPrefs.GetFloat("RotationOffsetZ", 0);
        // The sliders clamp loaded values to -180..180, and their listeners write those values
        // back into rotationOffset through UpdateRotation.
        InitializeSliders();
        Debug.Log("Offsets Loaded");
    }

    private void InitializeSliders()
    {
        SliderX.minValue = SliderY.minValue = SliderZ.minValue = -180f;
        SliderX.maxValue = SliderY.maxValue = SliderZ.maxValue = 180f;

        // Copied first because each slider assignment below can fire UpdateRotation, which
        // rebuilds rotationOffset from all three sliders. With loaded (10, 20, 30) and sliders at
        // 0, setting X yields (10, 0, 0), but the copy still supplies 20 and 30 for Y and Z.
        Vector3 offset = rotationOffset;
        SliderX.value = offset.x;
        SliderY.value = offset.y;
        SliderZ.value = offset.z;

        SliderX.onValueChanged.AddListener(_ => UpdateRotation());
        SliderY.onValueChanged.AddListener(_ => UpdateRotation());
        SliderZ.onValueChanged.AddListener(_ => UpdateRotation());
    }

    public void AutoAlignZAxisToScreenLeft()
    {
        if (mainCamera == null)
        {
            Debug.LogWarning("Main camera is not set!");
            return;
        }

        // Get the camera's viewing direction
        Vector3 cameraViewDir = -mainCamera.transform.right.normalized;  // Camera's left direction (horizontal view)
        // With an unrotated camera, the view direction is (-1, 0, 0), and its cross product with
        // up gives (0, 0, -1), toward the viewer. LookRotation then aims local Z at camera-left
        // and local Y at the viewer, which leaves local X along camera-up.
        Vector3 cameraUp = mainCamera.transform.up.normalized;  // Camera's up direction

        // Calculate the right direction based on the camera's up and view direction
        Vector3 targetRightDir = Vector3.Cross(cameraViewDir, cameraUp).normalized;

        // Correct the cameraUp direction to be perpendicular to both cameraViewDir and targetRightDir
        cameraUp = Vector3.Cross(targetRightDir, cameraViewDir).normalized;

        // Align the Z-axis with cameraViewDir
        Quaternion targetRotation = Quaternion.LookRotation(cameraViewDir, targetRightDir);

        // Apply the rotation offset to the parent object
        Quaternion deltaRotation = targetRotation * Quaternion.Inverse(transform.localRotation);

        // deltaRotation is the parent rotation that, combined with the child's current local
        // rotation, yields targetRotation. Its eulerAngles come back in the 0..360 range.
        rotationOffset = deltaRotation.eulerAngles;
        transform.parent.localRotation = Quaternion.Euler(rotationOffset);

        // Update UI to reflect the change
        Vector3 offset = rotationOffset;
        // DeltaAngle maps each angle into -180..180 so the sliders can show it; for example, 270
        // becomes -90. Each assignment fires UpdateRotation, so rotationOffset ends up holding
        // these slider values.
        SliderX.value = Mathf.DeltaAngle(0f, offset.x);
        SliderY.value = Mathf.DeltaAngle(0f, offset.y);
        SliderZ.value = Mathf.DeltaAngle(0f, offset.z);
        UpdateSliderText();

        Debug.Log("Auto-aligned: Z to camera-left, X to camera-up.");
    }

    private void UpdateRotation()
    {
        rotationOffset = new Vector3(SliderX.value, SliderY.value, SliderZ.value);
        UpdateSliderText();
    }

    private void UpdateSliderText()
    {
        // Update the slider text fields
        XValue.text = SliderX.value.ToString("F2");
        YValue.text = SliderY.value.ToString("F2");
        ZValue.text = SliderZ.value.ToString("F2");
    }

    #endregion

    #region IMU Data Handling

    public void ReadIMU(string data, UduinoDevice device)
    {
        string[] imuValues = data.Split('/');

        // Requires exactly five fields with the first equal to imuName. With the default name,
        // "r/1/0/0/0" parses to the identity rotation; any other line counts as invalid.
        if (imuValues.Length == 5 && imuValues[0] == imuName)
        {
            if (TryParseIMUValues(imuValues, out Quaternion newRotation))
            {
                // Smoothly interpolate the rotation
                transform.localRotation = Quaternion.Lerp(transform.localRotation, newRotation, Time.deltaTime * speedFactor);
                // Each line moves the rotation Time.deltaTime * speedFactor of the way, about 0.25
                // at 60 frames per second with the default 15. The unsmoothed target is what gets
                // stored here.
                previousRotation = newRotation; // Save the valid rotation
            }
            else
            {
                // Hold the last valid rotation
                HandleInvalidData();
                // Returning skips the offset, the readouts and the green status for this line.
                return;
            }

            // Applied on every valid line as world angles, so slider edits take effect on the next
            // reading.
            transform.parent.eulerAngles = rotationOffset;

            UpdateIMUReadout(imuValues);
            UpdateTransformReadout();

            if (data == "Navstar2")
            {
                navStarVersion = "Navstar2";
            }
            else
            {
                navStarVersion = "Navstar1";
            }

            cailbrationButton.image.color = Color.white;
            cailbrationError.color = Color.green;
        }
        else
        {
            HandleInvalidData();
        }
    }

    private bool TryParseIMUValues(string[] values, out Quaternion quaternion)
    {
        quaternion = Quaternion.identity;

        // float.TryParse uses the current culture, so the device's decimal separator must match
        // it.
        if (float.TryParse(values[1], out float w) &&
            float.TryParse(values[2], out float x) &&
            float.TryParse(values[3], out float y) &&
            float.TryParse(values[4], out float z) &&
            IsValidQuaternion(w, x, y, z))
        {
            // Unity's constructor takes x, y, z, w, while the line sends w first.
            quaternion = new Quaternion(x, y, z, w);
            imageWRead.fillAmount = Mathf.Clamp01(w);
            imageXRead.fillAmount = Mathf.Clamp01(x);
            imageYRead.fillAmount = Mathf.Clamp01(y);
            imageZRead.fillAmount = Mathf.Clamp01(z);
            return true;
        }

        return false;
    }

    private bool IsValidQuaternion(float w, float x, float y, float z)
    {
        // Each component is checked on its own for being finite and within [-1, 1]; the four are
        // not required to form a unit quaternion.
        return !float.IsNaN(w) && !float.IsNaN(x) && !float.IsNaN(y) && !float.IsNaN(z) &&
               !float.IsInfinity(w) && !float.IsInfinity(x) && !float.IsInfinity(y) && !float.IsInfinity(z) &&
               Mathf.Abs(w) <= 1 && Mathf.Abs(x) <= 1 && Mathf.Abs(y) <= 1 && Mathf.Abs(z) <= 1;
    }

    private void HandleInvalidData()
    {
        Debug.LogWarning("Invalid IMU data received.");
        cailbrationButton.image.color = Color.red;
        cailbrationError.color = Color.red;

        transform.localRotation = Quaternion.Lerp(transform.localRotation, previousRotation, Time.deltaTime * speedFactor);
    }

    public void sendCheckDeviceNameCommand()
    {
        // Each send method passes a fixed command string to the connected board through
        // UduinoManager.
        UduinoManager.Instance.sendCommand("checkDeviceID");
    }

    public void sendCailbrateCommand()
    {
        UduinoManager.Instance.sendCommand("calibrate");
    }

    public void sendSaveIMUOCommand()
    {
        UduinoManager.Instance.sendCommand("saveIMUOffsets");
    }

    public void sendLoadIMUOCommand()
    {
        UduinoManager.Instance.sendCommand("loadIMUOffsets");
    }

    public void sendClearEpromCommand()
    {
        UduinoManager.Instance.sendCommand("clearEprom");
    }

    #endregion

    #region UI Readout Updates

    private void UpdateIMUReadout(string[] values)
    {
        wReadout.text = values[1];
        xReadout.text = values[2];
        yReadout.text = values[3];
        zReadout.text = values[4];
    }

    private void UpdateTransformReadout()
    {
        // World-space angles in 0..360 that include the parent's offset; RawRotation exposes the
        // same values to other code.
        Vector3 eulerAngles = transform.eulerAngles;
        xTransform.text = eulerAngles.x.ToString("F2");
        yTransform.text = eulerAngles.y.ToString("F2");
        zTransform.text = eulerAngles.z.ToString("F2");
        RawRotation = eulerAngles;
    }

    #endregion
}
