/*
 * Lists the project's quality levels in a dropdown, then applies and stores the chosen level under
 * QualityIndex. Without a saved value, it defaults to the level active at startup.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualitySettingsSelector : MonoBehaviour
{
    public Dropdown qualityDropdown; // Assign the Dropdown UI in Inspector

    void Start()
    {
        PopulateDropdown();
        // Attached after PopulateDropdown has set the saved value, so that assignment neither
        // applies nor saves anything.
        qualityDropdown.onValueChanged.AddListener(ChangeQuality); // Listen to dropdown changes
        LoadSettings(); // Load saved settings
    }

    void PopulateDropdown()
    {
        qualityDropdown.ClearOptions();
        var names = new System.Collections.Generic.List<string>(QualitySettings.names);
        qualityDropdown.AddOptions(names);
        qualityDropdown.value = PlayerPrefs.GetInt("QualityIndex", QualitySettings.GetQualityLevel());
        qualityDropdown.RefreshShownValue();
    }

    void ChangeQuality(int index)
    {
        QualitySettings.SetQualityLevel(index, true); // Apply quality level
        PlayerPrefs.SetInt("QualityIndex", index); // Save setting
        PlayerPrefs.Save();
    }

    void LoadSettings()
    {
        int savedIndex = PlayerPrefs.GetInt("QualityIndex", QualitySettings.GetQualityLevel());
        qualityDropdown.value = savedIndex;
        // Applied directly because the dropdown already holds this value, so the assignment above
        // raises no change event. Passing true also applies expensive changes such as
        // anti-aliasing at once.
        QualitySettings.SetQualityLevel(savedIndex, true);
        qualityDropdown.RefreshShownValue();
    }
}
