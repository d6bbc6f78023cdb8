/*
 * Tests for the texture manager singleton, its file loading and slicing into named sprites for UI
 * users, and AppClose's scene reload and quit. Test images are blank greyscale PNGs in which only
 * the width and height matter. Console input plays the file browser's answers, and the captured
 * output is searched for log lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TextureTests : SceneTest
{
    /// <summary>
    /// The artwork is written once per run and reused. The base constructor deletes only
    /// PlayerPrefs.txt, so the file stays in DataPath across tests.
    /// </summary>
    private static readonly Lazy<string> ArtworkPath = new Lazy<string>(() => WriteImage("artwork.png", 3743, 2042));

    private static string WriteImage(string name, int width, int height)
    {
        string path = Path.Combine(DataPath, name);
        using (FileStream stream = File.Create(path))
            new ImageWriter().WritePng(new byte[width * height], width, height, ColorComponents.Grey, stream);
        return path;
    }

    private static GlobalUISlicedSpriteUser MakeUser(string sliceName)
    {
        // Build sets the image and slice name before the user activates; the object is named after
        // the slice.
        return Build<GlobalUISlicedSpriteUser>(u =>
        {
            u.targetImage = u.gameObject.AddComponent<Image>();
            u.sliceName = sliceName;
        }, sliceName);
    }

    [Fact]
    public void OneManagerSurvivesLoadsAndLoadsThePickedFile()
    {
        GlobalTextureManagerWithSlicing manager = Make<GlobalTextureManagerWithSlicing>();
        GlobalTextureManagerWithSlicing second = Make<GlobalTextureManagerWithSlicing>();
        Frames(1);
        // A destroyed Unity object compares equal to null only through Unity's == operator, so
        // Assert.True is used instead of Assert.Null.
        Assert.True(second == null);
        Assert.Same(manager, GlobalTextureManagerWithSlicing.Instance);
        Assert.Equal("DontDestroyOnLoad", manager.gameObject.scene.name);

        // The first input line answers the first browse with the artwork path. The empty second
        // line makes the next browse count as cancelled.
        Console.SetIn(new StringReader(ArtworkPath.Value + "\n\n"));
        manager.OpenFileBrowser();
        Assert.Contains("Select Image", console.ToString());
        Assert.Contains("Images: .png .jpg .jpeg (default .png)", console.ToString());
        Assert.Equal((3743, 2042), (manager.CurrentTexture.width, manager.CurrentTexture.height));

        manager.OpenFileBrowser();
        Assert.Contains("Log: File browser was cancelled.", console.ToString());
    }

    [Fact]
    public void UpdateTextureSlicesTheImageForEveryUser()
    {
        GlobalTextureManagerWithSlicing manager = Make<GlobalTextureManagerWithSlicing>();
        GlobalUISlicedSpriteUser cta = MakeUser("CTA");
        MakeUser("Heel");
        List<Sprite> raised = null;
        // The handler keeps the sprite list from the latest update, so it stays null if no update
        // succeeds.
        manager.OnTextureUpdated += (texture, sprites) => raised = sprites;
        string notAnImage = Path.Combine(DataPath, "notes.png");
        File.WriteAllText(notAnImage, "not an image");

        // A missing file and a non-image file each log an error and leave the texture, the event
        // and the user's sprite untouched.
        manager.UpdateTextureFromFile(Path.Combine(DataPath, "missing.png"));
        Assert.Contains("Error: File not found at path:", console.ToString());
        manager.UpdateTextureFromFile(notAnImage);
        Assert.Contains("Error: Failed to load updated texture.", console.ToString());
        Assert.True(manager.CurrentTexture == null && raised == null && cta.targetImage.sprite == null);

        // The CTA rect (73, 149, 1155, 53) reaches 1228 x 202, which fits inside 1300 x 300, so
        // CTA is the only slice produced.
        manager.UpdateTextureFromFile(WriteImage("small.png", 1300, 300));
        Assert.Equal(new[] { "CTA" }, raised.Select(s => s.name));
        Assert.Equal("CTA", cta.targetImage.sprite.name);

        manager.UpdateTextureFromFile(ArtworkPath.Value);
        // The full artwork yields these eleven slices in this order.
        string[] names = { "Title", "Rubber", "LightStrike", "Glass Fiber", "EngMesh", "Rubber Message", "LightStrike Message", "Glass Fiber Message", "EngMesh Message", "CTA", "CTA2" };
        Assert.Equal(names, raised.Select(s => s.name));
        Assert.Equal(("CTA", new Rect(73, 149, 1155, 53)), (cta.targetImage.sprite.name, cta.targetImage.sprite.rect));
        // The sprite refers to the manager's texture itself rather than a copy.
        Assert.Same(manager.CurrentTexture, cta.targetImage.sprite.texture);
        // "Heel" is not among the slice names, so its user gets a warning instead of a sprite.
        Assert.Contains("Warning: Slice 'Heel' not found in updated texture.", console.ToString());

        // A user created after an update receives its sprite right away.
        Assert.Equal("Title", MakeUser("Title").targetImage.sprite.name);
    }

    [Fact]
    public void ReloadCurrentSceneBuildsTheSceneAnew()
    {
        // Registers "Showroom" as build index 0, with a builder that creates a manager and an
        // AppClose.
        SceneManager.AddToBuild("Showroom", () =>
        {
            new GameObject("Texture Manager").AddComponent<GlobalTextureManagerWithSlicing>();
            new GameObject("App").AddComponent<AppClose>();
        });
        SceneManager.LoadScene(0);
        GlobalTextureManagerWithSlicing manager = GlobalTextureManagerWithSlicing.Instance;
        AppClose app = Object.FindObjectsOfType<AppClose>().Single();
        Frames(1);

        app.ReloadCurrentScene();
        Frames(1);
        Assert.Contains("Log: Reloading scene: Showroom", console.ToString());
        // The old objects now compare equal to null, and the rebuilt scene provides exactly one
        // new AppClose and the manager Instance.
        Assert.True(app == null && manager == null);
        Assert.NotNull(Object.FindObjectsOfType<AppClose>().Single());
        Assert.Same(Object.FindObjectsOfType<GlobalTextureManagerWithSlicing>().Single(), GlobalTextureManagerWithSlicing.Instance);
    }

    [Fact]
    public void CloseAppQuits()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed right after the call so it cannot outlive this test on the static
        // event.
        Application.quitting += onQuit;
        Make<AppClose>().CloseApp();
        Application.quitting -= onQuit;

        Assert.True(quit);
        Assert.Contains("Log: Application is closing...", console.ToString());
    }
}
