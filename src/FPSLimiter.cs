/*
 * Drives the frame-rate cap and vSync from a dropdown and two toggles, and keeps all three choices
 * in PlayerPrefs. Start fills the dropdown, then restores and applies the saved values, and only
 * then attaches listeners, so restoring does not trigger a save. After that, each UI change
 * applies its setting and rewrites all three keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSLimiter : MonoBehaviour
{
    [SerializeField] private Dropdown fpsDropdown;
    [SerializeField] private Toggle vSyncToggle;
    [SerializeField] private Toggle unlockFPSToggle;
    /// <summary>
    /// Matches the dropdown labels by index; the trailing 0 is the "Unlimited" entry, which SetFPS
    /// turns into -1.
    /// </summary>
    private int[] fpsOptions = new int[] { 30, 60, 120, 144, 240, 0 };

    private void Start()
    {
        fpsDropdown.ClearOptions();
        fpsDropdown.AddOptions(new System.Collections.Generic.List<string> 
        { 
            "30", "60", "120", "144", "240", "Unlimited" 
        });

        LoadSettings();

        fpsDropdown.onValueChanged.AddListener(value => 
        {
            SetFPS(fpsOptions[fpsDropdown.value]);
            SaveSettings();
        });

        vSyncToggle.onValueChanged.AddListener(value => 
        {
            ToggleVSync(vSyncToggle.isOn);
            SaveSettings();
        });

        unlockFPSToggle.onValueChanged.AddListener(value => 
        {
            UnlockFPS(unlockFPSToggle.isOn);
            SaveSettings();
        });
    }

    public void SetFPS(int fps)
    {
        // -1 removes the explicit cap. For example, index 3 gives 144, while index 5 gives 0 and
        // so becomes -1.
        Application.targetFrameRate = fps > 0 ? fps : -1;
    }

    public void ToggleVSync(bool enabled)
    {
        QualitySettings.vSyncCount = enabled ? 1 : 0;
    }

    public void UnlockFPS(bool unlock)
    {
        if (unlock)
        {
            Application.targetFrameRate = -1;
        }
        else
        {
            // Turning the unlock off restores whatever rate the dropdown currently shows.
            SetFPS(fpsOptions[fpsDropdown.value]);
        }
    }

    private void SaveSettings()
    {
        PlayerPrefs.SetInt("FPSIndex", fpsDropdown.value);
        PlayerPrefs.SetInt("VSync", vSyncToggle.isOn ? 1 : 0);
        PlayerPrefs.SetInt("UnlockFPS", unlockFPSToggle.isOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    private void LoadSettings()
    {
        // The stored index is used directly as a position in the six-entry fpsOptions array.
        int fpsIndex = PlayerPrefs.GetInt("FPSIndex", 1); // Default to 60 FPS
        fpsDropdown.value = fpsIndex;
        fpsDropdown.RefreshShownValue();

        vSyncToggle.isOn = PlayerPrefs.GetInt("VSync", 0) == 1;
        unlockFPSToggle.isOn = PlayerPrefs.GetInt("UnlockFPS", 0) == 1;

        SetFPS(fpsOptions[fpsIndex]);
        ToggleVSync(vSyncToggle.isOn);
        // Runs after SetFPS so that a saved unlock overrides the dropdown rate.
        UnlockFPS(unlockFPSToggle.isOn);
    }
}
