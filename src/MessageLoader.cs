/*
 * Connects a screen-space UI element to a world object with a two-point line that draws out and
 * retracts, alongside an image fade. Each LateUpdate moves a proxy transform to the world point
 * under the UI element, at the end object's camera depth. It then draws from the proxy toward the
 * end object, as far as drawAmount allows. ShowUI fades the image in, then grows the line; HideUI
 * shrinks the line fully before fading out. drawAmount and drawDirection are the state shared by
 * the sequences and the per-frame update.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MessageLoader : MonoBehaviour
{
    [Header("UI Fade")]
    public Image uiImage;
    public float fadeTime = 1f;

    [Header("Screen Space UI Start")]
    public RectTransform uiStartTarget;

    public Canvas canvas;

    [Header("World Line Points")]
    public Transform startWorldProxy;
    public Transform endObject;

    public LineRenderer lineRenderer;

    [Header("Line Animation")]
    public float drawSpeed = 2f;

    [Header("Camera")]
    public Camera mainCamera;

    /// <summary>
    /// Fraction of the line drawn, from 0 to 1.
    /// </summary>
    private float drawAmount = 0f;
    /// <summary>
    /// Plus one grows the line, minus one shrinks it, zero holds it still.
    /// </summary>
    private int drawDirection = 0;

    private Coroutine fadeRoutine;

    void Reset()
    {
        mainCamera = Camera.main;
        canvas = GetComponentInParent<Canvas>();
    }

    void Awake()
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        if (canvas == null)
        {
            canvas = GetComponentInParent<Canvas>();
        }

        if (lineRenderer == null)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }

        if (lineRenderer != null)
        {
            // The line stays hidden until ShowSequence has finished fading the image in.
            lineRenderer.positionCount = 2;
            lineRenderer.useWorldSpace = true;
            lineRenderer.enabled = false;
        }

        SetImageAlpha(0f);
    }

    void LateUpdate()
    {
        if (uiStartTarget == null ||
            startWorldProxy == null ||
            endObject == null ||
            mainCamera == null ||
            lineRenderer == null)
        {
            return;
        }

        UpdateStartWorldProxy();
        UpdateLineAnimation();

        Vector3 start = startWorldProxy.position;
        Vector3 fullEnd = endObject.position;

        // At a drawAmount of 0.5 the visible end sits halfway between the proxy and the end
        // object.
        Vector3 animatedEnd = Vector3.Lerp(
            start,
            fullEnd,
            drawAmount
        );

        lineRenderer.SetPosition(0, start);
        lineRenderer.SetPosition(1, animatedEnd);
    }

    private void UpdateStartWorldProxy()
    {
        // A screen-space overlay canvas needs a null camera for this conversion; other render
        // modes use mainCamera.
        Vector2 screenPoint =
            RectTransformUtility.WorldToScreenPoint(
                canvas != null &&
                canvas.renderMode ==
                RenderMode.ScreenSpaceOverlay
                ? null
                : mainCamera,
                uiStartTarget.position
            );

        // Taking the end object's depth places both line points at the same distance in front of
        // the camera.
        float depth =
            mainCamera.WorldToScreenPoint(
                endObject.position
            ).z;

        Vector3 worldPosition =
            mainCamera.ScreenToWorldPoint(
                new Vector3(
                    screenPoint.x,
                    screenPoint.y,
                    depth
                )
            );

        startWorldProxy.position = worldPosition;
    }

    private void UpdateLineAnimation()
    {
        if (drawDirection == 0)
        {
            return;
        }

        // At a drawSpeed of 2, a full draw or retract takes 0.5 s.
        drawAmount +=
            drawDirection *
            drawSpeed *
            Time.deltaTime;

        drawAmount = Mathf.Clamp01(drawAmount);

        // Fully retracted: the line is hidden and the animation stops, which lets HideSequence
        // move on to its fade.
        if (drawAmount <= 0f)
        {
            drawAmount = 0f;
            drawDirection = 0;
            lineRenderer.enabled = false;
        }

        // Fully drawn: the animation stops and the line stays visible.
        if (drawAmount >= 1f)
        {
            drawAmount = 1f;
            drawDirection = 0;
        }
    }

    public void ShowUI()
    {
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }

        fadeRoutine =
            StartCoroutine(ShowSequence());
    }

    public void HideUI()
    {
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }

        fadeRoutine =
            StartCoroutine(HideSequence());
    }

    private IEnumerator ShowSequence()
    {
        // Yielding the nested fade runs it to completion before the line starts drawing.
        yield return FadeImage(1f);

        lineRenderer.enabled = true;
        drawDirection = 1;
    }

    private IEnumerator HideSequence()
    {
        // The image fade waits until drawAmount reaches zero, so the line disappears before the
        // image does.
        drawDirection = -1;

        while (drawAmount > 0f)
        {
            yield return null;
        }

        yield return FadeImage(0f);
    }

    private IEnumerator FadeImage(
        float targetAlpha)
    {
        if (uiImage == null)
        {
            yield break;
        }

        // Fading from the present alpha lets an interrupted fade carry on from where it stopped.
        float startAlpha = uiImage.color.a;
        float timer = 0f;

        while (timer < fadeTime)
        {
            timer += Time.deltaTime;

            float newAlpha =
                Mathf.Lerp(
                    startAlpha,
                    targetAlpha,
                    timer / fadeTime
                );

            SetImageAlpha(newAlpha);

            yield return null;
        }

        // Snaps to the exact target to cover the last frame's overshoot.
        SetImageAlpha(targetAlpha);
    }

    private void SetImageAlpha(float alpha)
    {
        if (uiImage == null)
        {
            return;
        }

        Color color = uiImage.color;
        color.a = alpha;
        uiImage.color = color;
    }
}
