/*
 * Drives single scene behaviours through simulated frames and checks their timing, fades, key and
 * pointer handling, and rotations. Each test creates components with Make or Build, fakes input by
 * writing to the Input state before a frame, steps the loop with Frames (a count and, optionally,
 * a frame length), and then asserts on what the behaviours leave behind: fired events, fill
 * amounts, colours, rotations and line positions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class BehaviourTests : SceneTest
{
    [Fact]
    public void PlaySequenceFiresEachEventInOrderAfterItsDelayAndRestarts()
    {
        List<string> fired = new List<string>();
        EventManager manager = Make<EventManager>();

        foreach (string name in new[] { "first", "second" })
        {
            // The delays are 1 s and then 0.5 s, and each listener records its event's name, so
            // the list shows both the order of the events and their count.
            EventManager.TimedEvent timed = new EventManager.TimedEvent { name = name, delay = name == "first" ? 1f : 0.5f, action = new UnityEvent() };
            timed.action.AddListener(() => fired.Add(name));
            manager.events.Add(timed);
        }

        manager.PlaySequence();
        // At the default step, seven frames fall short of the first 1 s delay and the eighth fires
        // "first".
        Frames(7);
        Assert.Empty(fired);
        Frames(1);
        Assert.Equal(new[] { "first" }, fired);

        // Restarting drops the pending run, so the first run's "second" event never fires. "first"
        // fires again after another eight frames, and "second" fires four frames after that. This
        // shows that each delay is counted from the previous event. eventsSent goes from 1 to 3
        // across the runs, so it is not cleared by a restart.
        manager.PlaySequence();
        Frames(7);
        Assert.Equal(1, manager.eventsSent);
        Frames(5);
        Assert.Equal(new[] { "first", "first", "second" }, fired);
        Assert.Equal(3, manager.eventsSent);
    }

    [Fact]
    public void LoadOnStartFiresOnceAfterItsDelay()
    {
        int calls = 0;
        Build<LoadOnStart>(l =>
        {
            l.delay = 2f;
            l.onDelayFinished = new UnityEvent();
            l.onDelayFinished.AddListener(() => calls++);
        });

        // Sixteen frames are not enough and the seventeenth makes the call. Forty more frames add
        // no call, so the event fires only once per start.
        Frames(16);
        Assert.Equal(0, calls);
        Frames(1);
        Assert.Equal(1, calls);
        Frames(40);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void TimelineFillsOneThenTwoThenReturnsBothToZeroAndRestarts()
    {
        Image one = Make<Image>();
        Image two = Make<Image>();
        TimeLineLoader loader = Build<TimeLineLoader>(l =>
        {
            l.fillImageOne = one;
            l.fillImageTwo = two;
            l.firstFillTime = 0.5f;
            l.secondFillTime = 0.5f;
            l.returnToZeroTime = 0.5f;
        });
        Frames(1);

        loader.StartTimeline();
        Frames(1);
        // The asserted pairs trace the phases in order: one filling alone, two filling once one is
        // full, and both draining together to zero.
        Assert.Equal((0.5f, 0f), (one.fillAmount, two.fillAmount));
        Frames(4);
        Assert.Equal((1f, 0.5f), (one.fillAmount, two.fillAmount));
        Frames(4);
        Assert.Equal((0.5f, 0.5f), (one.fillAmount, two.fillAmount));
        Frames(3);
        Assert.Equal((0f, 0f), (one.fillAmount, two.fillAmount));

        // A second StartTimeline part-way through a run begins again from empty. One frame later
        // the images show the same (0.5, 0) as the first frame of a fresh run.
        loader.StartTimeline();
        Frames(5);
        loader.StartTimeline();
        Frames(1);
        Assert.Equal((0.5f, 0f), (one.fillAmount, two.fillAmount));
    }

    [Fact]
    public void YoYoAlphaPingPongsWithTime()
    {
        RawImage image = Make<RawImage>();
        image.gameObject.AddComponent<YoYoAlpha>();

        Frames(1, 0.5f);
        // The expected alphas match a ping-pong over 0 to 1 at half the elapsed time. 0.5 s gives
        // 0.25, and 2.5 s gives 1.25, which folds back to 0.75.
        Assert.Equal(0.25f, image.color.a, 4);
        Frames(4, 0.5f);
        Assert.Equal(0.75f, image.color.a, 4);
    }

    [Fact]
    public void BackgroundChangeFadesToTargetAndBack()
    {
        SpriteRenderer sprite = Make<SpriteRenderer>();
        ShiftColour shift = sprite.gameObject.AddComponent<ShiftColour>();
        Frames(1);

        shift.BackgroundChange();
        // The call itself already moves the colour an eighth of the way from white (1,1,1) toward
        // blue (0,0,1), leaving 0.875 on red and green. Eight frames later the colour is fully
        // blue.
        Assert.Equal(new Color(0.875f, 0.875f, 1f), sprite.color);
        Frames(8);
        Assert.Equal(Color.blue, sprite.color);

        shift.BackgroundChange();
        Frames(8);
        Assert.Equal(Color.white, sprite.color);
    }

    [Fact]
    public void ToggleKeyFlipsTheObject()
    {
        GameObject panel = new GameObject("Panel");
        Make<ToggleGameObject>().objectToToggle = panel;

        // Each Space press placed in keysDown flips activeSelf once.
        Input.keysDown.Add(KeyCode.Space);
        Frames(2);
        Assert.False(panel.activeSelf);
        Input.keysDown.Add(KeyCode.Space);
        Frames(1);
        Assert.True(panel.activeSelf);
    }

    [Fact]
    public void TouchRotateTurnsByMouseDragAndByMovedTouch()
    {
        TouchRotateObject rotate = Make<TouchRotateObject>();
        Input.mouseHeld = true;
        Input.mousePosition = new Vector3(100, 100);
        Frames(1, 0.01f);
        Input.mousePosition = new Vector3(110, 100);
        Frames(1, 0.01f);
        // A 10-pixel horizontal drag between two frames is expected to give -10 degrees about the
        // up axis.
        AssertRotation(Quaternion.Euler(0, -10, 0), rotate.transform.rotation);

        Input.touchSupported = true;
        // With touch supported, a moved touch with deltaPosition (0,5) adds 5 degrees about world
        // right. The expected value puts that turn on the left of the earlier one.
        Input.touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(0, 5) });
        Frames(1, 0.01f);
        AssertRotation(Quaternion.AngleAxis(5, Vector3.right) * Quaternion.Euler(0, -10, 0), rotate.transform.rotation);
    }

    [Fact]
    public void TouchScreenControlsBuildsUpClampedSpeedThenReturnsToStart()
    {
        TouchScreenControls controls = Make<TouchScreenControls>();
        Frames(1, 0.1f);

        Input.mouseHeld = true;
        Frames(1, 0.1f);
        Input.mousePosition = new Vector3(400, 0);
        Frames(1, 0.1f);
        // 400 pixels of drag in one 0.1 s frame turn by -1.2 degrees. After acceleration is raised
        // to 1000, the next frame adds only 8 more degrees (to -9.2) instead of a far larger jump.
        AssertRotation(Quaternion.Euler(0, -1.2f, 0), controls.transform.rotation);
        controls.acceleration = 1000f;
        Input.mousePosition = new Vector3(800, 0);
        Frames(1, 0.1f);
        AssertRotation(Quaternion.Euler(0, -9.2f, 0), controls.transform.rotation);

        Input.mouseHeld = false;
        // After release the rotation holds still for 18 frames (1.8 s). Within the following 40
        // frames it comes back to within 1 degree of the start.
        Frames(18, 0.1f);
        AssertRotation(Quaternion.Euler(0, -9.2f, 0), controls.transform.rotation);
        Frames(40, 0.1f);
        Assert.True(Quaternion.Angle(Quaternion.identity, controls.transform.rotation) < 1f);

        controls.transform.rotation = Quaternion.Euler(0, 30, 0);
        // ResetStartRotation makes the current 30 degrees the rotation the controls return to, so
        // 30 idle frames leave it there.
        controls.ResetStartRotation();
        Frames(30, 0.1f);
        AssertRotation(Quaternion.Euler(0, 30, 0), controls.transform.rotation);
    }

    [Fact]
    public void LookAtCameraAutoSetsUpAfterBootDelayAndOnT()
    {
        Camera camera = Make<Camera>("Camera");
        // The camera sits on +z from the origin, so facing it is the identity rotation.
        camera.transform.position = new Vector3(0, 0, 10);
        lookatCamer look = Build<lookatCamer>(l =>
        {
            l.mainCamera = camera;
            l.bootRotaSetup = 1f;
            l.transform.rotation = Quaternion.Euler(0, 90, 0);
        });

        // Ten 0.1 s frames make exactly the 1 s boot delay and do not log yet. The eleventh frame
        // logs while leaving the rotation at 90. The next frame halves it to 45, and by fifteen
        // frames later the object faces the camera.
        Frames(10, 0.1f);
        Assert.DoesNotContain("AUTO SET UP", console.ToString());
        Frames(1, 0.1f);
        Assert.Contains("Log: AUTO SET UP", console.ToString());
        AssertRotation(Quaternion.Euler(0, 90, 0), look.transform.rotation);
        Frames(1, 0.1f);
        AssertRotation(Quaternion.Euler(0, 45, 0), look.transform.rotation);
        Frames(15, 0.1f);
        AssertRotation(Quaternion.identity, look.transform.rotation);

        // Once the boot set-up is done, turning the object away is not undone on its own. Pressing
        // T starts the same turn to the camera again.
        look.transform.rotation = Quaternion.Euler(0, 90, 0);
        Frames(1, 0.1f);
        AssertRotation(Quaternion.Euler(0, 90, 0), look.transform.rotation);
        Input.keysDown.Add(KeyCode.T);
        Frames(1, 0.1f);
        AssertRotation(Quaternion.Euler(0, 45, 0), look.transform.rotation);
        Frames(15, 0.1f);
        AssertRotation(Quaternion.identity, look.transform.rotation);
    }

    [Fact]
    public void RotationLinkerFollowsWithTheCapturedOffset()
    {
        Transform source = new GameObject("Source").transform;
        Transform target = new GameObject("Target").transform;
        target.rotation = Quaternion.Euler(0, 30, 0);
        RotationLinker linker = Build<RotationLinker>(l =>
        {
            l.source = source;
            l.target = target;
            l.smoothRotation = false;
        });
        Frames(1);

        source.rotation = Quaternion.Euler(0, 45, 0);
        Frames(1);
        // The offset captured at the first frame is the target's 30 degrees relative to the source
        // at identity. Turning the source to 45 puts the target at 75.
        AssertRotation(Quaternion.Euler(0, 75, 0), target.rotation);

        target.rotation = Quaternion.Euler(10, 0, 0);
        // Capturing again with the source at 45 and the target at (10,0,0) means that moving the
        // source to 85 asks for a further 40 degrees about y on top of (10,0,0). With smoothing
        // on, one 0.05 s frame covers half of that, which is the 0.5 slerp factor in the expected
        // value.
        linker.CaptureOffset();
        linker.smoothRotation = true;
        source.rotation = Quaternion.Euler(0, 85, 0);
        Frames(1, 0.05f);
        AssertRotation(Quaternion.Slerp(Quaternion.Euler(10, 0, 0), Quaternion.Euler(0, 40, 0) * Quaternion.Euler(10, 0, 0), 0.5f), target.rotation);
    }

    [Fact]
    public void UIManagerShowsConnectionState()
    {
        UIManager ui = Make<UIManager>();
        ui.connectionStatus = Make<Image>();
        ui.statusMessage = Make<Text>();

        ui.connected();
        Assert.Equal((Color.green, "Device is conntect"), (ui.connectionStatus.color, ui.statusMessage.text));
        ui.disconnted();
        Assert.Equal((Color.red, "No Device Dected"), (ui.connectionStatus.color, ui.statusMessage.text));
    }

    [Fact]
    public void DebugRaycastDrawsTogglesAndRemovesItsRays()
    {
        Toggle toggle = Make<Toggle>();
        toggle.isOn = true;
        DebugRaycast debug = Build<DebugRaycast>(d =>
        {
            d.toggleUI = toggle;
            d.rayLength = 2f;
            d.transform.position = new Vector3(1, 2, 3);
            d.transform.rotation = Quaternion.Euler(0, 90, 0);
        });
        Frames(1);

        LineRenderer[] rays = debug.gameObject.GetComponentsInChildren<LineRenderer>();
        Assert.Equal(3, rays.Length);
        // At 90 degrees about y, right becomes -z, up stays +y and forward becomes +x. Each 2-unit
        // ray from (1,2,3) therefore ends at (1,2,1), (1,4,3) or (3,2,3), coloured red, green and
        // blue in that order.
        Vector3[] ends = { new Vector3(1, 2, 1), new Vector3(1, 4, 3), new Vector3(3, 2, 3) };
        Color[] colours = { Color.red, Color.green, Color.blue };

        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(new Vector3(1, 2, 3), rays[i].GetPosition(0));
            Assert.Equal(ends[i], rays[i].GetPosition(1));
            Assert.Equal((colours[i], colours[i]), (rays[i].startColor, rays[i].endColor));
        }

        // Flipping the toggle enables or disables the rays straight away, with no frame in
        // between.
        toggle.isOn = false;
        Assert.All(rays, ray => Assert.False(ray.enabled));
        toggle.isOn = true;
        Assert.All(rays, ray => Assert.True(ray.enabled));

        // The rays are children of the destroyed object. After the frame that carries out the
        // destroy, each ray compares equal to null.
        Object.Destroy(debug.gameObject);
        Frames(1);
        Assert.All(rays, ray => Assert.True(ray == null));
    }
}
