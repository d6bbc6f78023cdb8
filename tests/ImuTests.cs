/*
 * Runs the shoe scene against a fake board: a string reader supplies the board's lines and a
 * string writer collects the commands sent to it. The tests check how readings, saved offsets,
 * auto-alignment and board commands show up in the scene. Readings have the form r/w/x/y/z, and
 * the board yields one line per frame, so each Frames call consumes the next line.
 */
using System.IO;
using Uduino;
using UnityEngine;
using Xunit;

public class ImuTests : SceneTest
{
    private readonly StringWriter boardOutput = new StringWriter();

    /// <summary>
    /// Every test builds the scene through this method with speedFactor 15. That speed is what the
    /// lerp factors in the expected values rest on.
    /// </summary>
    private ReceiveIMUValues StartShoe(string boardLines = "")
    {
        ReceiveIMUValues imu = ShoeScene.Build(new UduinoDevice(new StringReader(boardLines), boardOutput)).imu;
        imu.speedFactor = 15f;
        return imu;
    }

    [Fact]
    public void ReadingsTurnTheShoeAndShowTheValues()
    {
        // The saved offset is stored before the scene is built, so the parent starts turned 90
        // degrees about y.
        PlayerPrefs.SetFloat("RotationOffsetY", 90f);
        ReceiveIMUValues imu = StartShoe("r/0.7071/0/0.7071/0\n");
        Quaternion reading = Quaternion.Euler(0, 90, 0);

        Frames(1, 1f / 60f);
        // The reading is w=0.7071, y=0.7071, which is 90 degrees about y. speedFactor 15 times the
        // 1/60 s frame gives the 0.25 lerp factor toward it.
        AssertRotation(Quaternion.Lerp(Quaternion.identity, reading, 0.25f), imu.transform.localRotation);
        AssertRotation(Quaternion.Euler(0, 90, 0), imu.transform.parent.rotation);
        // The readouts show the parts as received text in w, x, y, z order, and the fill amounts
        // show the parsed numbers.
        Assert.Equal(("0.7071", "0", "0.7071", "0"), (imu.wReadout.text, imu.xReadout.text, imu.yReadout.text, imu.zReadout.text));
        Assert.Equal((0.7071f, 0f, 0.7071f, 0f), (imu.imageWRead.fillAmount, imu.imageXRead.fillAmount, imu.imageYRead.fillAmount, imu.imageZRead.fillAmount));
        Vector3 euler = imu.transform.eulerAngles;
        Assert.Equal((euler.x.ToString("F2"), euler.y.ToString("F2"), euler.z.ToString("F2")), (imu.xTransform.text, imu.yTransform.text, imu.zTransform.text));
        Assert.Equal(euler, imu.RawRotation);
        Assert.Equal((Color.white, Color.green), (imu.cailbrationButton.image.color, imu.cailbrationError.color));
    }

    [Theory]
    [InlineData("q/1/0/0/0")]
    [InlineData("r/1/0/0")]
    [InlineData("r/1/zero/0/0")]
    [InlineData("r/1/0/1.5/0")]
    public void InvalidReadingsAreFlaggedAndHoldTheLastRotation(string line)
    {
        ReceiveIMUValues imu = StartShoe("r/0.5/0.5/0.5/0.5\n" + line + "\n");
        // 15 × 0.1 s exceeds 1, so the first frame lands on the valid reading itself.
        Frames(1, 0.1f);
        Quaternion held = imu.transform.localRotation;
        AssertRotation(new Quaternion(0.5f, 0.5f, 0.5f, 0.5f), held);

        // The bad line is logged as a warning and turns the button and error marker red, while the
        // shoe keeps its last rotation.
        Frames(1, 0.1f);
        Assert.Contains("Warning: Invalid IMU data received.", console.ToString());
        Assert.Equal((Color.red, Color.red), (imu.cailbrationButton.image.color, imu.cailbrationError.color));
        AssertRotation(held, imu.transform.localRotation);
    }

    [Fact]
    public void OffsetSlidersAreSavedAndLoaded()
    {
        ReceiveIMUValues imu = StartShoe();
        Frames(1);
        Assert.Equal((-180f, 180f), (imu.SliderY.minValue, imu.SliderY.maxValue));

        imu.SliderX.value = 10;
        imu.SliderY.value = 20;
        imu.SliderZ.value = 30;
        // Moving a slider updates rotationOffset and its label at once, with two decimals.
        Assert.Equal(new Vector3(10, 20, 30), imu.rotationOffset);
        Assert.Equal(("10.00", "20.00", "30.00"), (imu.XValue.text, imu.YValue.text, imu.ZValue.text));
        imu.SaveOffsets();
        imu.SliderZ.value = -45;
        imu.LoadOffsets();
        Assert.Equal(new Vector3(10, 20, 30), imu.rotationOffset);

        // The saved offsets survive Host.Reset. A freshly built scene applies them and sets the
        // sliders to match.
        Host.Reset();
        imu = StartShoe();
        Frames(1);
        Assert.Equal(new Vector3(10, 20, 30), imu.rotationOffset);
        Assert.Equal((10f, 20f, 30f), (imu.SliderX.value, imu.SliderY.value, imu.SliderZ.value));
    }

    [Fact]
    public void AutoAlignNeedsACameraAndKeepsTheParentThroughTheNextReading()
    {
        ReceiveIMUValues imu = StartShoe("r/1/0/0/0\nr/1/0/0/0\n");
        // A zero-length frame consumes the first identity reading without turning the shoe.
        Frames(1, 0f);
        Transform parent = imu.transform.parent;

        imu.autoAlignButton.onClick.Invoke();
        Assert.Contains("Warning: Main camera is not set!", console.ToString());
        Assert.Equal((Vector3.zero, Quaternion.identity), (imu.rotationOffset, parent.localRotation));

        imu.mainCamera = Make<Camera>("Camera");
        imu.autoAlignButton.onClick.Invoke();
        Quaternion aligned = Quaternion.Euler(0, 270, 90);
        AssertRotation(aligned, parent.localRotation);
        // The 270-degree y turn shows as -90 within the slider's -180 to 180 range. The values are
        // rounded before comparing.
        Assert.Equal((0f, -90f, 90f), (System.MathF.Round(imu.SliderX.value), System.MathF.Round(imu.SliderY.value), System.MathF.Round(imu.SliderZ.value)));
        Assert.Equal(("0.00", "-90.00", "90.00"), (imu.XValue.text, imu.YValue.text, imu.ZValue.text));

        // The next reading leaves the aligned parent as it is.
        Frames(1, 0.1f);
        AssertRotation(aligned, parent.localRotation);
    }

    [Fact]
    public void BoardCommandsAreSentToTheBoard()
    {
        ReceiveIMUValues imu = StartShoe("r/1/0/0/0\n");
        imu.sendCheckDeviceNameCommand();
        imu.sendCailbrateCommand();
        imu.sendSaveIMUOCommand();
        imu.sendLoadIMUOCommand();
        imu.sendClearEpromCommand();

        // The writer collects each command on its own line, so splitting recovers the five
        // commands in call order.
        Assert.Equal(new[] { "checkDeviceID", "calibrate", "saveIMUOffsets", "loadIMUOffsets", "clearEprom" }, boardOutput.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries));
    }
}
