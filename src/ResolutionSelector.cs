/*
 * Offers five fixed screen sizes and a fullscreen toggle. Each change is applied at once, and the
 * index and flag are stored in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ResolutionSelector : MonoBehaviour
{
    public Dropdown resolutionDropdown;
    public Toggle fullscreenToggle;

    /// <summary>
    /// Order matters: the stored ResolutionIndex is a position in this list, shown in the dropdown
    /// with labels like "1920x1080".
    /// </summary>
    private List<Vector2Int> resolutions = new List<Vector2Int>
    {
        new Vector2Int(1920, 1080),
        new Vector2Int(720, 420),
        new Vector2Int(1600, 900),
        new Vector2Int(1024, 768),
        new Vector2Int(800, 600)
    };

    void Start()
    {
        PopulateDropdown();
        // Listeners are attached before LoadSettings, so restoring the toggle calls SetFullscreen
        // when the stored flag differs from its current state. The dropdown already holds the
        // saved index, so it raises nothing.
        resolutionDropdown.onValueChanged.AddListener(ChangeResolution);
        fullscreenToggle.onValueChanged.AddListener(SetFullscreen);
        LoadSettings();
    }

    void PopulateDropdown()
    {
        resolutionDropdown.ClearOptions();
        List<string> options = new List<string>();

        foreach (var res in resolutions)
        {
            options.Add($"{res.x}x{res.y}");
        }

        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = PlayerPrefs.GetInt("ResolutionIndex", 0);
        resolutionDropdown.RefreshShownValue();
    }

    void ChangeResolution(int index)
    {
        Vector2Int res = resolutions[index];
        // Keeps whatever fullscreen mode is currently active.
        Screen.SetResolution(res.x, res.y, Screen.fullScreen);

        PlayerPrefs.SetInt("ResolutionIndex", index);
        PlayerPrefs.Save();
    }

    void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;

        PlayerPrefs.SetInt("Fullscreen", isFullscreen ? 1 : 0);
        PlayerPrefs.Save();
    }

    void LoadSettings()
    {
        resolutionDropdown.value = PlayerPrefs.GetInt("ResolutionIndex", 0);
        fullscreenToggle.isOn = PlayerPrefs.GetInt("Fullscreen", 0) == 1;

        resolutionDropdown.RefreshShownValue();
    }
}
