/*
 * Draws this object's local right, up and forward axes as three coloured line segments that follow
 * it every frame, with visibility switched by a UI toggle or by a boolean. Start builds three
 * child objects, each with its own LineRenderer, and Update rewrites their endpoints from the
 * current transform. SetDebugVisible enables or disables all three together, and OnDestroy removes
 * the children. The renderer array exists only once Start has run, so Update and SetDebugVisible
 * depend on Start running first.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LineRenderer))]
public class DebugRaycast : MonoBehaviour
{
    [Header("Settings")]
    public float rayLength = 5f;
    public float raySize = 0.02f;
    public Color xRayColor = Color.red;
    public Color yRayColor = Color.green;
    public Color zRayColor = Color.blue;

    [Header("UI Control")]
    public Toggle toggleUI;
    public bool showDebug = true;

    /// <summary>
    /// Index 0, 1 and 2 hold the x, y and z rays, and both the colour setup in Start and the
    /// endpoint updates in Update depend on that order.
    /// </summary>
    private LineRenderer[] rayRenderers;

    void Start()
    {
        rayRenderers = new LineRenderer[3];

        for (int i = 0; i < rayRenderers.Length; i++)
        {
            GameObject rayObj = new GameObject($"RayRenderer_{i}");
            rayObj.transform.SetParent(transform);

            LineRenderer lr = rayObj.AddComponent<LineRenderer>();
            lr.startWidth = raySize;
            lr.endWidth = raySize;
            lr.positionCount = 2;

            // Each renderer gets its own new material built from the Sprites/Default shader.
            lr.material = new Material(Shader.Find("Sprites/Default"));
            rayRenderers[i] = lr;
        }

        rayRenderers[0].startColor = rayRenderers[0].endColor = xRayColor;
        rayRenderers[1].startColor = rayRenderers[1].endColor = yRayColor;
        rayRenderers[2].startColor = rayRenderers[2].endColor = zRayColor;

        if (toggleUI != null)
        {
            // Subscribing keeps showDebug in step with the toggle, and the immediate call makes
            // the rays start out matching the toggle's current state.
            toggleUI.onValueChanged.AddListener(SetDebugVisible);
            SetDebugVisible(toggleUI.isOn);
        }
        else
        {
            SetDebugVisible(showDebug);
        }
    }

    void Update()
    {
        // While hidden, the endpoints are left alone and are refreshed on the first Update after
        // visibility returns.
        if (!showDebug) return;

        rayRenderers[0].SetPosition(0, transform.position);
        // The endpoint is the world position plus the local right axis scaled by rayLength, so an
        // unrotated object at (1,0,0) with rayLength 5 gets a segment to (6,0,0).
        rayRenderers[0].SetPosition(1, transform.position + transform.right * rayLength);

        rayRenderers[1].SetPosition(0, transform.position);
        rayRenderers[1].SetPosition(1, transform.position + transform.up * rayLength);

        rayRenderers[2].SetPosition(0, transform.position);
        rayRenderers[2].SetPosition(1, transform.position + transform.forward * rayLength);
    }

    public void SetDebugVisible(bool value)
    {
        showDebug = value;

        foreach (LineRenderer lr in rayRenderers)
        {
            if (lr != null)
                lr.enabled = value;
        }
    }

    private void OnDestroy()
    {
        foreach (LineRenderer lr in rayRenderers)
        {
            // Destroys the whole child GameObject created in Start, not just its LineRenderer.
            if (lr != null)
                Destroy(lr.gameObject);
        }
    }
}
