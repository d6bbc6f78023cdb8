/*
 * Tests for the FPS, quality and resolution settings components. Each test wires UI controls into
 * a component before activation and runs one frame so the component can fill its dropdown. It then
 * changes the controls and checks the global Application, QualitySettings or Screen values.
 * Finally it calls Host.Reset and rebuilds the component; the assertions expect the earlier
 * choices to come back, because PlayerPrefs.txt is deleted only when the test starts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : SceneTest
{
    private static Dropdown MakeDropdown()
    {
        Dropdown dropdown = Make<Dropdown>();
        // The caption Text lets the tests read the label the component shows for the selected
        // option.
        dropdown.captionText = dropdown.gameObject.AddComponent<Text>();
        return dropdown;
    }

    private static (Dropdown fps, Toggle vSync, Toggle unlock) StartFpsLimiter()
    {
        Dropdown fps = MakeDropdown();
        Toggle vSync = Make<Toggle>();
        Toggle unlock = Make<Toggle>();
        Build<FPSLimiter>(l =>
        {
            // These fields are set by name through reflection, while the other selectors' fields
            // are assigned directly.
            Set(l, "fpsDropdown", fps);
            Set(l, "vSyncToggle", vSync);
            Set(l, "unlockFPSToggle", unlock);
        });
        // One frame lets the limiter fill the dropdown and apply its starting choice.
        Frames(1);
        return (fps, vSync, unlock);
    }

    [Fact]
    public void FpsLimiterAppliesSavesAndRestoresItsChoices()
    {
        (Dropdown fps, Toggle vSync, Toggle unlock) = StartFpsLimiter();
        Assert.Equal(new[] { "30", "60", "120", "144", "240", "Unlimited" }, fps.options.Select(o => o.text));
        // With no saved prefs, index 1 is selected, so both the label and the frame cap are 60.
        Assert.Equal(("60", 60), (fps.captionText.text, Application.targetFrameRate));

        // Index 5 is "Unlimited", which is applied as -1.
        fps.value = 5;
        Assert.Equal(-1, Application.targetFrameRate);
        fps.value = 2;
        Assert.Equal(120, Application.targetFrameRate);
        vSync.isOn = true;
        Assert.Equal(1, QualitySettings.vSyncCount);
        // Unlock overrides the dropdown, so the cap becomes -1 even though 120 is still selected.
        unlock.isOn = true;
        Assert.Equal(-1, Application.targetFrameRate);

        Host.Reset();
        (fps, vSync, unlock) = StartFpsLimiter();
        // The restored state matches the last choices: index 2, vSync on and unlock on.
        Assert.Equal((2, "120", true, true), (fps.value, fps.captionText.text, vSync.isOn, unlock.isOn));
        Assert.Equal((-1, 1), (Application.targetFrameRate, QualitySettings.vSyncCount));

        // Clearing unlock falls back to the dropdown's 120.
        unlock.isOn = false;
        Assert.Equal(120, Application.targetFrameRate);
        vSync.isOn = false;
        Assert.Equal(0, QualitySettings.vSyncCount);
    }

    [Fact]
    public void QualitySelectorAppliesAndRestoresTheLevel()
    {
        Dropdown dropdown = MakeDropdown();
        Build<QualitySettingsSelector>(s => s.qualityDropdown = dropdown);
        Frames(1);
        // The options mirror QualitySettings.names, and the initial selection is the current
        // level.
        Assert.Equal(QualitySettings.names, dropdown.options.Select(o => o.text));
        Assert.Equal(QualitySettings.GetQualityLevel(), dropdown.value);

        dropdown.value = 1;
        Assert.Equal(1, QualitySettings.GetQualityLevel());

        Host.Reset();
        dropdown = MakeDropdown();
        Build<QualitySettingsSelector>(s => s.qualityDropdown = dropdown);
        Frames(1);
        // After the reset, the saved level 1 is selected again, shown by its name "Low", and
        // applied.
        Assert.Equal((1, "Low", 1), (dropdown.value, dropdown.captionText.text, QualitySettings.GetQualityLevel()));
    }

    private static (Dropdown, Toggle) StartResolutionSelector()
    {
        Dropdown dropdown = MakeDropdown();
        Toggle fullscreen = Make<Toggle>();
        Build<ResolutionSelector>(s =>
        {
            s.resolutionDropdown = dropdown;
            s.fullscreenToggle = fullscreen;
        });
        Frames(1);
        return (dropdown, fullscreen);
    }

    [Fact]
    public void ResolutionSelectorSetsTheScreenAndRestoresTheChoice()
    {
        (Dropdown dropdown, Toggle fullscreen) = StartResolutionSelector();
        // The order matters: index 3 is 1024x768 and index 4 is 800x600.
        Assert.Equal(new[] { "1920x1080", "720x420", "1600x900", "1024x768", "800x600" }, dropdown.options.Select(o => o.text));

        // Fullscreen is still off, so the resolution is applied windowed.
        dropdown.value = 3;
        Assert.Equal((1024, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
        // The toggle takes effect with the next resolution choice, so 800x600 is applied
        // fullscreen.
        fullscreen.isOn = true;
        dropdown.value = 4;
        Assert.Equal((800, 600, true), (Screen.width, Screen.height, Screen.fullScreen));

        Host.Reset();
        (dropdown, fullscreen) = StartResolutionSelector();
        Assert.Equal((4, "800x600", true, true), (dropdown.value, dropdown.captionText.text, fullscreen.isOn, Screen.fullScreen));
    }
}
