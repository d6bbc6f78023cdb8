/*
 * Toggles a sprite between the colour it had on Awake and a target colour, blending over shiftTime
 * on each call. Each call flips which colour comes next and replaces any blend still running.
 */
using System.Collections;
using UnityEngine;

public class ShiftColour : MonoBehaviour
{
    [Header("Sprite")]
    public SpriteRenderer spriteRenderer;

    [Header("Colours")]
    public Color targetColour = Color.blue;

    [Header("Timing")]
    public float shiftTime = 1f;

    private Color originalColour;

    private bool shifted;

    private Coroutine colourRoutine;

    void Awake()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer =
                GetComponent<SpriteRenderer>();
        }

        if (spriteRenderer != null)
        {
            // Captured once, so a toggle back always returns to the colour the sprite had at
            // Awake.
            originalColour =
                spriteRenderer.color;
        }
    }

    public void BackgroundChange()
    {
        if (spriteRenderer == null)
        {
            return;
        }

        if (colourRoutine != null)
        {
            StopCoroutine(colourRoutine);
        }

        // The first call heads to targetColour and the second back to originalColour; a call made
        // mid-blend reverses from the sprite's current colour.
        Color destination =
            shifted
            ? originalColour
            : targetColour;

        shifted = !shifted;

        colourRoutine =
            StartCoroutine(
                ShiftToColour(destination)
            );
    }

    private IEnumerator ShiftToColour(
        Color target)
    {
        Color startColour =
            spriteRenderer.color;

        float timer = 0f;

        while (timer < shiftTime)
        {
            timer += Time.deltaTime;

            float percent =
                shiftTime <= 0
                ? 1f
                : timer / shiftTime;

            spriteRenderer.color =
                Color.Lerp(
                    startColour,
                    target,
                    percent
                );

            yield return null;
        }

        // Sets the exact colour at the end, which is also the only step when shiftTime is zero or
        // less.
        spriteRenderer.color = target;
    }
}
