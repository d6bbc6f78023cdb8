/*
 * Keeps one persistent manager that loads an image chosen by the user, cuts it into named sprites
 * from a fixed table of pixel rectangles, and pushes them to UI. A file picked in the browser
 * dialog goes through OnFileSelected into UpdateTextureFromFile. That method decodes the bytes,
 * replaces currentTexture, slices it, raises OnTextureUpdated, and then calls ApplyInitialSprite
 * on each active GlobalUISlicedSpriteUser. Those users pick sprites by name, so the slice names in
 * LoadSlicingMetadata must equal their sliceName strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using SimpleFileBrowser;

public class GlobalTextureManagerWithSlicing : MonoBehaviour
{
    public static GlobalTextureManagerWithSlicing Instance { get; private set; }
    public Texture2D currentTexture;
    /// <summary>
    /// Filled once in Awake; CreateSlicedSprites reads it, so it must exist before any texture
    /// update.
    /// </summary>
    private List<SlicingData> slicingMetadata;

    public Texture2D CurrentTexture => currentTexture;

    public delegate void TextureUpdated(Texture2D newTexture, List<Sprite> slicedSprites);
    public event TextureUpdated OnTextureUpdated;

    [System.Serializable]
    public struct SlicingData
    {
        public string name;
        public Rect rect;
        public Vector2 pivot;
    }

    void Awake()
    {
        // The first instance becomes the singleton and survives scene loads. Any later copy
        // destroys its whole GameObject and returns before loading metadata.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        LoadSlicingMetadata();
    }

    // Open file dialog to let the user choose a file
    public void OpenFileBrowser()
    {
        // Set file filters (optional)
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Images", ".png", ".jpg", ".jpeg"));

        // Set default filter (you can also specify a specific folder to browse into)
        FileBrowser.SetDefaultFilter(".png");

        // Show the file browser and listen for when a file is selected
        FileBrowser.ShowLoadDialog(OnFileSelected, OnFileBrowserCancelled, FileBrowser.PickMode.Files,
            false, null, null, "Select Image", "Select");
    }

    // Callback when a file is selected
    private void OnFileSelected(string[] paths)
    {
        // Only the first selected path is used; an empty array does nothing.
        if (paths.Length != 0)
        {
            string path = paths[0];
            Debug.Log("Selected file: " + path);
            UpdateTextureFromFile(path); // Update texture with the selected file
        }
    }

    // Callback when the file browser is cancelled
    private void OnFileBrowserCancelled()
    {
        Debug.Log("File browser was cancelled.");
    }

    public void UpdateTextureFromFile(string filePath)
    {
        if (!File.Exists(filePath))
        {
            Debug.LogError($"File not found at path: {filePath}");
            return;
        }

        // Load the image file as a Texture2D
        byte[] fileData = File.ReadAllBytes(filePath);
        // The 2x2 size is a placeholder that LoadImage replaces with the decoded image's size.
        Texture2D loadedTexture = new Texture2D(2, 2);

        // If decoding fails, currentTexture keeps its previous image and no users are updated.
        if (loadedTexture.LoadImage(fileData))
        {
            Debug.Log("Texture updated successfully.");
            currentTexture = loadedTexture;

            var slicedSprites = CreateSlicedSprites();
            // Subscribed users get the new sprites through this event. ApplySpritesToAllUsers then
            // has each active user build and apply its own fresh set as well.
            OnTextureUpdated?.Invoke(currentTexture, slicedSprites);

            // Automatically apply sprites to all registered UI objects
            ApplySpritesToAllUsers();
        }
        else
        {
            Debug.LogError("Failed to load updated texture.");
        }
    }

    private void LoadSlicingMetadata()
    {
        // Rects are in texture pixels with the origin at the bottom-left, and every pivot is the
        // centre of its slice.
        slicingMetadata = new List<SlicingData>
        {
            new SlicingData { name = "Title", rect = new Rect(79, 1933, 3616, 109), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "Rubber", rect = new Rect(1929, 696, 614, 337), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "LightStrike", rect = new Rect(71, 1530, 644, 144), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "Glass Fiber", rect = new Rect(1935, 1523, 652, 157), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "EngMesh", rect = new Rect(66, 952, 683, 71), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "Rubber Message", rect = new Rect(2720, 284, 1000, 741), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "LightStrike Message", rect = new Rect(853, 1162, 1035, 518), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "Glass Fiber Message", rect = new Rect(2727, 1162, 1016, 518), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "EngMesh Message", rect = new Rect(869, 507, 881, 516), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "CTA", rect = new Rect(73, 149, 1155, 53), pivot = new Vector2(0.5f, 0.5f) },
            new SlicingData { name = "CTA2", rect = new Rect(1259, 148, 1882, 57), pivot = new Vector2(0.5f, 0.5f) }
        };
    }

    public List<Sprite> CreateSlicedSprites()
    {
        List<Sprite> sprites = new List<Sprite>();

        // Returns an empty list, not null, before any image has been loaded.
        if (currentTexture == null)
        {
            Debug.LogWarning("No current texture to slice.");
            return sprites;
        }

        foreach (var data in slicingMetadata)
        {
            // Uses 100 pixels per world unit. A slice is skipped when Sprite.Create returns null,
            // so the list may hold fewer than the eleven table entries.
            Sprite slice = Sprite.Create(currentTexture, data.rect, data.pivot, 100);
            if (slice == null)
                continue;
            slice.name = data.name;
            sprites.Add(slice);
        }

        return sprites;
    }

    private void ApplySpritesToAllUsers()
    {
        // Find all UI objects using the GlobalUISlicedSpriteUser script and update them
        foreach (var user in FindObjectsOfType<GlobalUISlicedSpriteUser>())
        {
            // FindObjectsOfType returns only active objects here, so inactive users pick up the
            // texture later through their own OnEnable.
            user.ApplyInitialSprite();
        }
    }
}
