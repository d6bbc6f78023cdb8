/*
 * Switches a shoe display between a normal view and an x-ray view. It cross-fades three groups of
 * RawImage layers, toggles x-ray scene objects and cameras, and swaps the materials of selected
 * renderers to one highlight material. Awake fills default mode sets, auto-collects highlight
 * renderers, snapshots the candidate renderers' shared materials and then applies the start state
 * instantly. Show, hide and toggle calls all go through SetXrayMode, which stops any running fade
 * and starts a new coroutine that fades one group after another. The active highlight mode picks
 * the renderers by set, by direct list or by name under the shoe root, and falls back to
 * highlightRenderers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShoeXrayModeDirector : MonoBehaviour
{
    private const string MultiModeName = "Multi";
    private const string StrikeModeName = "Strike";
    private const string EnergyModeName = "Energy";

    [Header("Normal Render Layer")]
    [SerializeField] private RawImage[] normalLayers;
    [SerializeField] private float normalVisibleAlpha = 1f;
    /// <summary>
    /// Left unassigned, this is 0, so the normal layers vanish fully in x-ray mode.
    /// </summary>
    [SerializeField] private float normalHiddenAlpha;

    [Header("Render Texture Layers")]
    [SerializeField] private RawImage[] xrayLayers;
    [SerializeField] private RawImage[] highlightLayers;
    [SerializeField] private float xrayVisibleAlpha = 0.85f;
    [SerializeField] private float highlightVisibleAlpha = 0.55f;
    /// <summary>
    /// Also the baseline for ToggleXrayMode's visibility test.
    /// </summary>
    [SerializeField] private float hiddenAlpha = 0f;
    [SerializeField] private bool hideXrayOnStart = true;

    [Header("Layer Fade Timing")]
    [SerializeField] private float normalFadeTime = 0.35f;
    [SerializeField] private float xrayBaseFadeTime = 0.45f;
    [SerializeField] private float xrayHighlightFadeTime = 0.35f;

    [Header("Optional Scene Objects")]
    [SerializeField] private GameObject[] xrayModeObjects;
    [SerializeField] private Camera[] xrayCameras;

    [Header("Highlight Mesh")]
    [SerializeField] private GameObject xrayShoeRoot;
    [SerializeField] private Renderer[] highlightRenderers;
    [SerializeField] private HighlightModeRendererSet[] highlightSets;
    /// <summary>
    /// Compared case-insensitively against each set's modeName when the mode is resolved.
    /// </summary>
    [SerializeField] private string activeHighlightMode = MultiModeName;
    [SerializeField] private Material highlightMaterial;
    /// <summary>
    /// When true, ApplyHighlightMaterial first restores every cached original, so switching modes
    /// clears the previous mode's highlight. When false, earlier swaps stay in place across modes
    /// and on hide.
    /// </summary>
    [SerializeField] private bool restoreOriginalHighlightMaterialsOnHide = true;

    /// <summary>
    /// Holds every renderer seen by CacheOriginalMaterials, mapped to the shared material array
    /// read at Awake; only the first entry for each renderer is kept.
    /// </summary>
    private readonly Dictionary<Renderer, Material[]> originalMaterials = new Dictionary<Renderer, Material[]>();
    /// <summary>
    /// The fade coroutine currently running, or null once a fade has finished.
    /// </summary>
    private Coroutine transitionRoutine;

    /// <summary>
    /// A named mode whose renderers come from a direct list plus name matches; both are merged when
    /// the mode is resolved.
    /// </summary>
    [System.Serializable]
    private class HighlightModeRendererSet
    {
        public string modeName;
        public string[] rendererNames = new string[0];
        public Renderer[] renderers = new Renderer[0];
    }

    private void Awake()
    {
        EnsureDefaultHighlightSets();
        AutoPopulateHighlightRenderers();
        // The snapshot has to come before SetXrayModeInstant so that the recorded arrays are the
        // scene's own materials, not the highlight material. Renderers named only through
        // rendererNames are covered because name lookup searches the shoe root, and that whole
        // root is cached.
        CacheOriginalMaterials();

        // Sets the start state with no fade; when hidden, this also restores the original
        // materials if restoring is enabled.
        if (hideXrayOnStart)
            SetXrayModeInstant(false);
        else
            SetXrayModeInstant(true);
    }

    [ContextMenu("Show Xray Mode")]
    public void ShowXrayMode()
    {
        SetXrayMode(true);
    }

    /// <summary>
    /// The mode is set first so the ApplyHighlightMaterial call inside the fade reads it; a blank
    /// string keeps the previous mode.
    /// </summary>
    public void ShowXrayMode(string highlightMode)
    {
        SetHighlightMode(highlightMode);
        ShowXrayMode();
    }

    public void ShowMultiXrayMode()
    {
        ShowXrayMode(MultiModeName);
    }

    public void ShowStrikeXrayMode()
    {
        ShowXrayMode(StrikeModeName);
    }

    public void ShowEnergyXrayMode()
    {
        ShowXrayMode(EnergyModeName);
    }

    public void SetHighlightMode(string highlightMode)
    {
        // Blank or whitespace input is ignored; other input is trimmed, so " Strike " becomes
        // "Strike".
        if (!string.IsNullOrWhiteSpace(highlightMode))
            activeHighlightMode = highlightMode.Trim();
    }

    [ContextMenu("Hide Xray Mode")]
    public void HideXrayMode()
    {
        SetXrayMode(false);
    }

    public void ToggleXrayMode()
    {
        // Visibility is judged only from the first x-ray layer's alpha, with a 0.01 margin: when
        // hiddenAlpha is 0, an alpha of 0.005 counts as hidden and 0.02 as visible. With no x-ray
        // layers the toggle always shows.
        bool currentlyVisible = xrayLayers != null
            && xrayLayers.Length > 0
            && xrayLayers[0] != null
            && xrayLayers[0].color.a > hiddenAlpha + 0.01f;

        SetXrayMode(!currentlyVisible);
    }

    public void SetXrayMode(bool visible)
    {
        // Stopping the old routine lets a new request interrupt a fade part-way; the next fade
        // starts from whatever alphas the images hold at that moment.
        if (transitionRoutine != null)
            StopCoroutine(transitionRoutine);

        transitionRoutine = StartCoroutine(FadeXrayMode(visible));
    }

    private IEnumerator FadeXrayMode(bool visible)
    {
        if (visible)
        {
            // Scene objects, cameras and the highlight material are switched on before any layer
            // starts fading.
            SetObjectsActive(xrayModeObjects, true);
            SetCamerasEnabled(xrayCameras, true);
            ApplyHighlightMaterial();

            // Snapping these layers to hidden makes every show fade in from zero, even if an
            // interrupted hide left them partly visible.
            SetRawImageAlpha(xrayLayers, hiddenAlpha);
            SetRawImageAlpha(highlightLayers, hiddenAlpha);

            // Each yield waits for the whole nested fade, so the groups run one after another.
            // With the defaults a show takes at least 0.35 + 0.45 + 0.35 = 1.15 s.
            yield return FadeRawImages(normalLayers, normalHiddenAlpha, normalFadeTime);
            yield return FadeRawImages(xrayLayers, xrayVisibleAlpha, xrayBaseFadeTime);
            yield return FadeRawImages(highlightLayers, highlightVisibleAlpha, xrayHighlightFadeTime);
        }
        else
        {
            yield return FadeRawImages(highlightLayers, hiddenAlpha, xrayHighlightFadeTime);
            yield return FadeRawImages(xrayLayers, hiddenAlpha, xrayBaseFadeTime);
            yield return FadeRawImages(normalLayers, normalVisibleAlpha, normalFadeTime);

            // Objects and cameras are switched off only after all three fades have finished.
            SetObjectsActive(xrayModeObjects, false);
            SetCamerasEnabled(xrayCameras, false);

            if (restoreOriginalHighlightMaterialsOnHide)
                RestoreHighlightMaterials();
        }

        // Reached only when a fade completes; for an interrupted routine, SetXrayMode has already
        // replaced this value.
        transitionRoutine = null;
    }

    private void SetXrayModeInstant(bool visible)
    {
        SetRawImageAlpha(normalLayers, visible ? normalHiddenAlpha : normalVisibleAlpha);
        SetRawImageAlpha(xrayLayers, visible ? xrayVisibleAlpha : hiddenAlpha);
        SetRawImageAlpha(highlightLayers, visible ? highlightVisibleAlpha : hiddenAlpha);

        SetObjectsActive(xrayModeObjects, visible);
        SetCamerasEnabled(xrayCameras, visible);

        if (visible)
            ApplyHighlightMaterial();
        else if (restoreOriginalHighlightMaterialsOnHide)
            RestoreHighlightMaterials();
    }

    /// <summary>
    /// Sets alpha at once and keeps each image's RGB; null arrays and null entries are skipped.
    /// </summary>
    private void SetRawImageAlpha(RawImage[] images, float alpha)
    {
        if (images == null)
            return;

        foreach (RawImage image in images)
        {
            if (image == null)
                continue;

            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }

    /// <summary>
    /// Fades all images together from their own current alphas to targetAlpha on a smoothstep
    /// curve. The 0.01 s floor makes a zero or negative duration finish on its first frame without
    /// dividing by zero, and a missing image takes the target as its start. Example: from 1 to 0
    /// over 0.35 s, after 0.0875 s the time fraction is 0.25, smoothstep gives 0.15625, and the
    /// alpha is 0.84375.
    /// </summary>
    private IEnumerator FadeRawImages(RawImage[] images, float targetAlpha, float duration)
    {
        if (images == null || images.Length == 0)
            yield break;

        duration = Mathf.Max(0.01f, duration);

        float[] startAlphas = new float[images.Length];
        for (int i = 0; i < images.Length; i++)
            startAlphas[i] = images[i] ? images[i].color.a : targetAlpha;

        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;

            float value = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(timer / duration));
            for (int i = 0; i < images.Length; i++)
            {
                RawImage image = images[i];
                if (image == null)
                    continue;

                Color color = image.color;
                color.a = Mathf.Lerp(startAlphas[i], targetAlpha, value);
                image.color = color;
            }

            yield return null;
        }

        SetRawImageAlpha(images, targetAlpha);
    }

    private void SetObjectsActive(GameObject[] objects, bool active)
    {
        if (objects == null)
            return;

        foreach (GameObject obj in objects)
        {
            if (obj != null)
                obj.SetActive(active);
        }
    }

    private void SetCamerasEnabled(Camera[] cameras, bool enabled)
    {
        if (cameras == null)
            return;

        foreach (Camera cam in cameras)
        {
            if (cam != null)
                cam.enabled = enabled;
        }
    }

    /// <summary>
    /// Without a highlight material nothing changes, and the previous mode's swap is not restored
    /// either. Otherwise every material slot of each active renderer gets the highlight material,
    /// so the slot count stays the same.
    /// </summary>
    private void ApplyHighlightMaterial()
    {
        if (!highlightMaterial)
            return;

        if (restoreOriginalHighlightMaterialsOnHide)
            RestoreHighlightMaterials();

        Renderer[] activeHighlightRenderers = ResolveActiveHighlightRenderers();
        if (activeHighlightRenderers == null)
            return;

        foreach (Renderer renderer in activeHighlightRenderers)
        {
            if (renderer == null)
                continue;

            // sharedMaterials returns a copy of the array, so the edited array has to be assigned
            // back for the renderer to change.
            Material[] materials = renderer.sharedMaterials;
            for (int i = 0; i < materials.Length; i++)
                materials[i] = highlightMaterial;
            renderer.sharedMaterials = materials;
        }
    }

    /// <summary>
    /// Only renderers recorded at Awake are restored; destroyed ones fail the Unity null check and
    /// are skipped.
    /// </summary>
    private void RestoreHighlightMaterials()
    {
        foreach (KeyValuePair<Renderer, Material[]> pair in originalMaterials)
        {
            if (pair.Key)
                pair.Key.sharedMaterials = pair.Value;
        }
    }

    private void CacheOriginalMaterials()
    {
        // Caches the whole shoe-root hierarchy, inactive children included, then the explicit
        // highlight renderers and set renderers, which may sit outside the root. Renderers that
        // appear in more than one list are recorded once.
        originalMaterials.Clear();

        if (xrayShoeRoot)
        {
            Renderer[] renderers = xrayShoeRoot.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer renderer in renderers)
                CacheRendererMaterials(renderer);
        }

        CacheRendererMaterials(highlightRenderers);

        if (highlightSets != null)
        {
            foreach (HighlightModeRendererSet set in highlightSets)
                CacheRendererMaterials(set != null ? set.renderers : null);
        }
    }

    /// <summary>
    /// Runs only when no highlight renderers were assigned and a shoe root exists. It then picks
    /// renderers under the root that already use the highlight material or whose names match
    /// LooksLikeHighlight.
    /// </summary>
    private void AutoPopulateHighlightRenderers()
    {
        if ((highlightRenderers != null && highlightRenderers.Length > 0) || !xrayShoeRoot)
            return;

        Renderer[] renderers = xrayShoeRoot.GetComponentsInChildren<Renderer>(true);
        List<Renderer> found = new List<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            if (!renderer)
                continue;

            if (UsesMaterial(renderer, highlightMaterial) || LooksLikeHighlight(renderer.name))
                found.Add(renderer);
        }

        highlightRenderers = found.ToArray();
    }

    private void EnsureDefaultHighlightSets()
    {
        // Sets supplied in the Inspector take precedence; the defaults are used only when there
        // are none.
        if (highlightSets != null && highlightSets.Length > 0)
            return;

        highlightSets = new HighlightModeRendererSet[]
        {
            new HighlightModeRendererSet
            {
                modeName = MultiModeName,
                rendererNames = new string[] { "Tread_Main_Front_Low_Poly", "Tread_Main_Back_Low_Poly" }
            },
            new HighlightModeRendererSet
            {
                modeName = StrikeModeName,
                rendererNames = new string[] { "Midsole_Main_low_Poly" }
            },
            new HighlightModeRendererSet
            {
                modeName = EnergyModeName,
                rendererNames = new string[] { "Midsole_Energy_Rods_Low_Poly" }
            }
        };
    }

    /// <summary>
    /// An unknown or blank mode returns highlightRenderers. A known mode merges its direct
    /// renderers with its name matches, without duplicates. If that merge is empty, it logs a
    /// warning and falls back to highlightRenderers.
    /// </summary>
    private Renderer[] ResolveActiveHighlightRenderers()
    {
        HighlightModeRendererSet set = FindHighlightSet(activeHighlightMode);
        if (set == null)
            return highlightRenderers;

        List<Renderer> resolved = new List<Renderer>();
        AddUniqueRenderers(resolved, set.renderers);
        AddUniqueRenderers(resolved, FindRenderersByName(set.rendererNames));

        if (resolved.Count > 0)
            return resolved.ToArray();

        Debug.LogWarning($"No xray highlight renderers found for mode '{activeHighlightMode}'. Check rendererNames on {nameof(ShoeXrayModeDirector)}.", this);
        return highlightRenderers;
    }

    private HighlightModeRendererSet FindHighlightSet(string modeName)
    {
        if (highlightSets == null || string.IsNullOrWhiteSpace(modeName))
            return null;

        foreach (HighlightModeRendererSet set in highlightSets)
        {
            if (set != null && string.Equals(set.modeName, modeName, System.StringComparison.OrdinalIgnoreCase))
                return set;
        }

        return null;
    }

    /// <summary>
    /// Searches every renderer under the shoe root, inactive ones included, and adds each at most
    /// once if it matches any of the names.
    /// </summary>
    private Renderer[] FindRenderersByName(string[] rendererNames)
    {
        if (!xrayShoeRoot || rendererNames == null || rendererNames.Length == 0)
            return System.Array.Empty<Renderer>();

        Renderer[] renderers = xrayShoeRoot.GetComponentsInChildren<Renderer>(true);
        List<Renderer> found = new List<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            if (!renderer)
                continue;

            foreach (string rendererName in rendererNames)
            {
                if (MatchesRendererName(renderer, rendererName))
                {
                    AddUniqueRenderer(found, renderer);
                    break;
                }
            }
        }

        return found.ToArray();
    }

    private bool MatchesRendererName(Renderer rendererTarget, string rendererName)
    {
        if (!rendererTarget || string.IsNullOrWhiteSpace(rendererName))
            return false;

        return MatchesObjectName(rendererTarget.name, rendererName)
            || MatchesObjectName(rendererTarget.gameObject.name, rendererName);
    }

    /// <summary>
    /// Matches the exact name, or the name followed by a space, a dot or an open bracket, ignoring
    /// case. For "Midsole_Main_low_Poly", the names "midsole_main_low_poly (1)" and
    /// "Midsole_Main_low_Poly.001" match, but "Midsole_Main_low_Poly_2" does not.
    /// </summary>
    private bool MatchesObjectName(string objectName, string rendererName)
    {
        if (string.IsNullOrWhiteSpace(objectName))
            return false;

        return string.Equals(objectName, rendererName, System.StringComparison.OrdinalIgnoreCase)
            || objectName.StartsWith(rendererName + " ", System.StringComparison.OrdinalIgnoreCase)
            || objectName.StartsWith(rendererName + ".", System.StringComparison.OrdinalIgnoreCase)
            || objectName.StartsWith(rendererName + "(", System.StringComparison.OrdinalIgnoreCase);
    }

    private void AddUniqueRenderers(List<Renderer> targetList, Renderer[] renderers)
    {
        if (renderers == null)
            return;

        foreach (Renderer renderer in renderers)
            AddUniqueRenderer(targetList, renderer);
    }

    /// <summary>
    /// The Unity bool check drops destroyed or unassigned renderers, and Contains keeps the list
    /// free of duplicates.
    /// </summary>
    private void AddUniqueRenderer(List<Renderer> targetList, Renderer rendererTarget)
    {
        if (rendererTarget && !targetList.Contains(rendererTarget))
            targetList.Add(rendererTarget);
    }

    private void CacheRendererMaterials(Renderer[] renderers)
    {
        if (renderers == null)
            return;

        foreach (Renderer renderer in renderers)
            CacheRendererMaterials(renderer);
    }

    private void CacheRendererMaterials(Renderer rendererTarget)
    {
        // The first snapshot for a renderer is kept, so later calls cannot overwrite an original
        // with a swapped array.
        if (rendererTarget && !originalMaterials.ContainsKey(rendererTarget))
            originalMaterials.Add(rendererTarget, rendererTarget.sharedMaterials);
    }

    private bool UsesMaterial(Renderer rendererTarget, Material material)
    {
        if (!rendererTarget || !material)
            return false;

        foreach (Material sharedMaterial in rendererTarget.sharedMaterials)
        {
            if (sharedMaterial == material)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Lowercases the name and checks it for four substrings, so "Sole_Glow" matches through
    /// "glow"; null or empty names never match.
    /// </summary>
    private bool LooksLikeHighlight(string objectName)
    {
        if (string.IsNullOrEmpty(objectName))
            return false;

        string lowerName = objectName.ToLowerInvariant();
        return lowerName.Contains("highlight")
            || lowerName.Contains("emissive")
            || lowerName.Contains("glow")
            || lowerName.Contains("pink");
    }
}
