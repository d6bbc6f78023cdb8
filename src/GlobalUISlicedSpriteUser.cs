using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GlobalUISlicedSpriteUser : MonoBehaviour
{
    // Reference to the UI Image
    public Image targetImage;

    // Name of the specific sprite slice to use
    public string sliceName;

    /// <summary>
    /// If the manager has not run Awake yet, Instance is null and this component is not subscribed
    /// until its next OnEnable.
    /// </summary>
    void OnEnable()
    {
        // Register to receive texture updates with sliced sprites
        if (GlobalTextureManagerWithSlicing.Instance != null)
        {
            GlobalTextureManagerWithSlicing.Instance.OnTextureUpdated += UpdateUISprite;
            ApplyInitialSprite();
        }
    }

    void OnDisable()
    {
        // Unregister to prevent memory leaks
        if (GlobalTextureManagerWithSlicing.Instance != null)
        {
            GlobalTextureManagerWithSlicing.Instance.OnTextureUpdated -= UpdateUISprite;
        }
    }

    public void ApplyInitialSprite()
    {
        // Update sprite when the texture manager is ready
        if (GlobalTextureManagerWithSlicing.Instance != null &&
            GlobalTextureManagerWithSlicing.Instance.CurrentTexture != null)
        {
            var slicedSprites = GlobalTextureManagerWithSlicing.Instance.CreateSlicedSprites();
            UpdateUISprite(GlobalTextureManagerWithSlicing.Instance.CurrentTexture, slicedSprites);
        }
    }

    void UpdateUISprite(Texture2D newTexture, List<Sprite> slicedSprites)
    {
        // A missing image or empty sliceName makes this component do nothing.
        if (targetImage == null || string.IsNullOrEmpty(sliceName))
            return;

        // Find the desired slice by name and apply it
        foreach (var sprite in slicedSprites)
        {
            // Names must match SlicingData exactly and are case-sensitive, for example "Glass
            // Fiber Message". The first match wins.
            if (sprite.name == sliceName)
            {
                targetImage.sprite = sprite;
                Debug.Log($"{gameObject.name} updated with slice '{sliceName}'.");
                return;
            }
        }

        Debug.LogWarning($"Slice '{sliceName}' not found in updated texture.");
    }
}
