/*
 * Checks three presentation behaviours. The first is the x-ray mode director, which puts the
 * highlight material on named shoe parts and fades three layer images in turn. The second is the
 * message line, which grows from a UI point to the shoe. The third is the reactive UI, which moves
 * with how fast a linked rotation turns. BuildDirector assembles the director's scene and fills
 * its private fields by name through Set. Highlighted and Alphas read back, respectively, which
 * parts carry only the glow material and the alphas of the normal, x-ray and highlight layers.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PresentationTests : SceneTest
{
    private readonly Material original = new Material(Shader.Find("Standard"));
    private readonly Material glow = new Material(Shader.Find("Unlit"));
    private RawImage normal;
    private RawImage xray;
    private RawImage highlight;
    private GameObject xrayObject;
    private Camera xrayCamera;
    private GameObject shoe;
    private ShoeXrayModeDirector director;

    private void BuildDirector(params string[] partNames)
    {
        normal = Make<RawImage>("Normal");
        xray = Make<RawImage>("Xray");
        highlight = Make<RawImage>("Highlight");
        xrayObject = new GameObject("Xray Light");
        xrayCamera = Make<Camera>("Xray Camera");
        shoe = new GameObject("Xray Shoe");

        foreach (string partName in partNames)
            Make<MeshRenderer>(partName, shoe.transform).sharedMaterials = new[] { original, partName == "Accent" ? glow : original };

        // The normal layer starts at 0.3 so that AwakeHidesTheXrayModeAtOnce can see it set
        // straight to full alpha.
        normal.color = new Color(1, 1, 1, 0.3f);
        director = Build<ShoeXrayModeDirector>(d =>
        {
            Set(d, "normalLayers", new[] { normal });
            Set(d, "xrayLayers", new[] { xray });
            Set(d, "highlightLayers", new[] { highlight });
            Set(d, "xrayModeObjects", new[] { xrayObject });
            Set(d, "xrayCameras", new[] { xrayCamera });
            Set(d, "xrayShoeRoot", shoe);
            Set(d, "highlightMaterial", glow);
            Set(d, "normalFadeTime", 0.25f);
            Set(d, "xrayBaseFadeTime", 0.5f);
            Set(d, "xrayHighlightFadeTime", 0.25f);
        });
        Frames(1);
    }

    /// <summary>
    /// Inactive children are included, and a renderer counts only if every one of its slots is the
    /// glow material.
    /// </summary>
    private string[] Highlighted() => shoe.GetComponentsInChildren<Renderer>(true).Where(r => r.sharedMaterials.All(m => m == glow)).Select(r => r.name).ToArray();

    private (float, float, float) Alphas() => (normal.color.a, xray.color.a, highlight.color.a);

    [Fact]
    public void AwakeHidesTheXrayModeAtOnce()
    {
        BuildDirector("Tread_Main_Back_Low_Poly");

        Assert.Equal((1f, 0f, 0f), Alphas());
        Assert.False(xrayObject.activeSelf);
        Assert.False(xrayCamera.enabled);
        Assert.Empty(Highlighted());
    }

    [Fact]
    public void ShowModesHighlightTheirSetAndFadeTheLayersInTurn()
    {
        BuildDirector("Tread_Main_Front_Low_Poly (1)", "tread_main_back_low_poly", "Tread_Main_Front_Low_PolyX", "Midsole_Main_low_Poly.001", "Midsole_Energy_Rods_Low_Poly", "Laces");

        director.ShowMultiXrayMode();
        Assert.True(xrayObject.activeSelf && xrayCamera.enabled);
        // Letter case and a " (1)" suffix still match the multi set, while a trailing "X" does
        // not. Laces is never highlighted.
        Assert.Equal(new[] { "Tread_Main_Front_Low_Poly (1)", "tread_main_back_low_poly" }, Highlighted());
        Frames(1);
        // The layers fade in turn: first normal goes out, then x-ray rises to 0.85, and only after
        // that does highlight rise to 0.55.
        Assert.Equal((0f, 0f, 0f), Alphas());
        Frames(4);
        Assert.Equal((0f, 0.85f, 0f), Alphas());
        Frames(2);
        Assert.Equal((0f, 0.85f, 0.55f), Alphas());

        director.ShowStrikeXrayMode();
        Assert.Equal(new[] { "Midsole_Main_low_Poly.001" }, Highlighted());
        director.ShowEnergyXrayMode();
        Assert.Equal(new[] { "Midsole_Energy_Rods_Low_Poly" }, Highlighted());
    }

    [Fact]
    public void HideFadesBackInReverseThenRestoresAndToggleFollowsTheXrayLayer()
    {
        BuildDirector("Tread_Main_Back_Low_Poly", "Laces");

        director.ToggleXrayMode();
        Frames(8);
        Assert.Equal((0f, 0.85f, 0.55f), Alphas());
        Assert.Equal(new[] { "Tread_Main_Back_Low_Poly" }, Highlighted());

        // A second toggle while shown hides the layers in reverse order. Highlight goes first,
        // then x-ray. Only after both are out does normal return to 1, while the light and camera
        // switch off and the highlights are cleared.
        director.ToggleXrayMode();
        Frames(1);
        Assert.Equal((0f, 0.85f, 0f), Alphas());
        Frames(4);
        Assert.Equal((0f, 0f, 0f), Alphas());
        Assert.True(xrayObject.activeSelf);
        Frames(3);
        Assert.Equal((1f, 0f, 0f), Alphas());
        Assert.False(xrayObject.activeSelf || xrayCamera.enabled);
        Assert.Empty(Highlighted());
    }

    [Fact]
    public void MissingSetsFallBackToTheHighlightRenderers()
    {
        BuildDirector("Tread_Main_Back_Low_Poly", "Upper_Glow", "Accent", "Laces");

        director.ShowEnergyXrayMode();
        // With no energy-rod part present, the director warns and highlights Upper_Glow and Accent
        // instead. The unknown mode "Heel" gives the same pair.
        Assert.Contains("Warning: No xray highlight renderers found for mode 'Energy'", console.ToString());
        Assert.Equal(new[] { "Upper_Glow", "Accent" }, Highlighted());

        director.ShowXrayMode("Heel");
        Assert.Equal(new[] { "Upper_Glow", "Accent" }, Highlighted());
    }

    [Fact]
    public void MessageLineGrowsFromTheUiTargetToTheShoeAndShrinksBack()
    {
        Camera camera = Make<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
        Canvas canvas = Make<Canvas>("Canvas");
        RectTransform uiTarget = (RectTransform)new GameObject("Panel Corner", typeof(RectTransform)).transform;
        uiTarget.SetParent(canvas.transform);
        uiTarget.position = new Vector3(1160, 540, 0);
        Transform shoePoint = new GameObject("Shoe").transform;
        shoePoint.position = new Vector3(0, 0, 10);
        LineRenderer line = Make<LineRenderer>("Message", canvas.transform);
        Image image = line.gameObject.AddComponent<Image>();
        // The object stays inactive while the loader is added and its fields are filled, so the
        // loader's Awake and OnEnable run only once it is activated.
        line.gameObject.SetActive(false);
        MessageLoader loader = line.gameObject.AddComponent<MessageLoader>();
        loader.uiImage = image;
        loader.fadeTime = 0.5f;
        loader.uiStartTarget = uiTarget;
        loader.startWorldProxy = new GameObject("Proxy").transform;
        loader.endObject = shoePoint;
        line.gameObject.SetActive(true);
        Frames(1);

        loader.ShowUI();
        Frames(3);
        // On showing, the image comes up first, and the line stays disabled for three frames.
        Assert.Equal((false, 1f), (line.enabled, image.color.a));
        Frames(1);
        // The overlay corner at screen (1160, 540), taken to the shoe's depth of 10 with a
        // 60-degree view on a 1920×1080 screen, gives focal length 540 / tan 30° ≈ 935.31. That
        // puts the start x at 200 × 10 / 935.31 ≈ 2.13833. The end of the line then grows a
        // quarter of the way per frame until it reaches the shoe.
        Vector3 start = new Vector3(2.13833f, 0, 10);
        Assert.True(line.enabled);
        Assert.True((line.GetPosition(0) - start).magnitude < 1e-3f);
        Assert.True((line.GetPosition(1) - Vector3.Lerp(start, shoePoint.position, 0.25f)).magnitude < 1e-3f);
        Frames(3);
        Assert.Equal(shoePoint.position, line.GetPosition(1));

        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        uiTarget.position = new Vector3(1, 0.5f, 5);
        Frames(1);
        // With a camera-space canvas, the world point (1, 0.5, 5) is projected and pushed along
        // its camera ray to depth 10, giving (2, 1, 10).
        Assert.True((line.GetPosition(0) - new Vector3(2, 1, 10)).magnitude < 1e-3f);

        loader.HideUI();
        Frames(4);
        // Hiding shrinks the line first while the image stays at full alpha, and only then does
        // the image fade out.
        Assert.Equal((false, 1f), (line.enabled, image.color.a));
        Frames(4);
        Assert.Equal(0f, image.color.a);
    }

    private (LoadReactiveUI, Transform, Transform, Image) BuildReactiveUI()
    {
        Transform source = new GameObject("Source").transform;
        Transform target = new GameObject("Target").transform;
        RotationLinker linker = Make<RotationLinker>();
        linker.source = source;
        linker.target = target;
        // Without smoothing, the target copies the source's turns at once, so each step's turn
        // reaches the reactive UI in the same frame.
        linker.smoothRotation = false;
        Image image = Make<Image>();
        Transform mover = new GameObject("Mover").transform;
        LoadReactiveUI reactive = Build<LoadReactiveUI>(r =>
        {
            r.uiImage = image;
            r.fadeTime = 0.25f;
            r.objectToMove = mover;
            r.rotationLinker = linker;
        });
        Frames(1, 0.1f);
        return (reactive, source, mover, image);
    }

    private static void TurnAndStep(Transform source, params Vector3[] eulers)
    {
        // Each euler is set as an absolute rotation followed by one 0.1 s frame, so eulers 10
        // degrees apart mean 100 degrees per second.
        foreach (Vector3 euler in eulers)
        {
            source.rotation = Quaternion.Euler(euler);
            Frames(1, 0.1f);
        }
    }

    [Fact]
    public void ReactiveUiMovesWithTheTurnSpeedWhileShown()
    {
        (LoadReactiveUI reactive, Transform source, Transform mover, Image image) = BuildReactiveUI();

        reactive.ShowLoading();
        TurnAndStep(source, new Vector3(0, 10, 0), new Vector3(0, 20, 0));
        // Two 10-degree steps bring the mover to x 0.3. A following step of only 0.01 degree takes
        // it to 0.42.
        Assert.Equal(0.3f, mover.localPosition.x, 3);
        TurnAndStep(source, new Vector3(0, 20.01f, 0));
        Assert.Equal((0.42f, 1f), ((float)System.Math.Round(mover.localPosition.x, 3), image.color.a));

        reactive.HideLoading();
        // Once hidden, further turns leave x at 0.42, and the image has faded to 0.
        TurnAndStep(source, new Vector3(0, 30, 0), new Vector3(0, 40, 0), new Vector3(0, 50, 0));
        Assert.Equal((0.42f, 0f), ((float)System.Math.Round(mover.localPosition.x, 3), image.color.a));
    }

    [Fact]
    public void ReactiveUiInvertsClampsItsSpeedAndStaysWithinLimits()
    {
        (LoadReactiveUI reactive, Transform source, Transform mover, _) = BuildReactiveUI();
        reactive.readTargetRotation = false;
        reactive.rotationAxis = LoadReactiveUI.RotationAxis.Z;
        reactive.invertMovement = true;
        reactive.maxSpeed = 2f;
        reactive.minX = -0.6f;

        reactive.ShowReactiveUI();
        TurnAndStep(source, new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, 30));
        // With movement inverted about z, three 10-degree steps carry x to -0.5. Two more steps
        // stop at minX, -0.6.
        Assert.Equal(-0.5f, mover.localPosition.x, 3);
        TurnAndStep(source, new Vector3(0, 0, 40), new Vector3(0, 0, 50));
        Assert.Equal(-0.6f, mover.localPosition.x, 3);
    }
}
