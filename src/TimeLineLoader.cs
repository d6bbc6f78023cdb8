/*
 * Plays two Image fill bars as a timed sequence: the first fills from empty to full, then the
 * second, then both drain to empty together. StartTimeline restarts the coroutine from zero each
 * time and stops any run still in progress. ResetFills empties both bars at Awake and at the start
 * and end of each run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TimeLineLoader : MonoBehaviour
{
    [Header("Fill Images")]
    public Image fillImageOne;
    public Image fillImageTwo;

    [Header("Fill Times")]
    public float firstFillTime = 2f;
    public float secondFillTime = 3f;

    [Header("Reset")]
    public float returnToZeroTime = 1.5f;

    private Coroutine timelineRoutine;

    private void Awake()
    {
        ResetFills();
    }

    public void StartTimeline()
    {
        if (timelineRoutine != null)
            StopCoroutine(timelineRoutine);

        timelineRoutine = StartCoroutine(TimelineSequence());
    }

    private IEnumerator TimelineSequence()
    {
        ResetFills();

        yield return FillImage(fillImageOne, 0f, 1f, firstFillTime);
        yield return FillImage(fillImageTwo, 0f, 1f, secondFillTime);

        yield return ReturnBothToZero();
    }

    /// <summary>
    /// Fills linearly: from 0 to 1 over 2 s, the fill is 0.25 after 0.5 s. Mathf.Lerp clamps t, so
    /// overshooting on the last frame stays at the target. A zero or negative duration skips the
    /// loop and sets the end value directly.
    /// </summary>
    private IEnumerator FillImage(Image image, float from, float to, float duration)
    {
        if (!image)
            yield break;

        float timer = 0f;
        image.fillAmount = from;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float t = duration <= 0f ? 1f : timer / duration;
            image.fillAmount = Mathf.Lerp(from, to, t);
            yield return null;
        }

        image.fillAmount = to;
    }

    private IEnumerator ReturnBothToZero()
    {
        // Start values are read when draining begins, so both bars reach zero together however
        // full they are; a missing bar counts as 0.
        float startOne = fillImageOne ? fillImageOne.fillAmount : 0f;
        float startTwo = fillImageTwo ? fillImageTwo.fillAmount : 0f;

        float timer = 0f;

        while (timer < returnToZeroTime)
        {
            timer += Time.deltaTime;
            float t = returnToZeroTime <= 0f ? 1f : timer / returnToZeroTime;

            if (fillImageOne)
                fillImageOne.fillAmount = Mathf.Lerp(startOne, 0f, t);

            if (fillImageTwo)
                fillImageTwo.fillAmount = Mathf.Lerp(startTwo, 0f, t);

            yield return null;
        }

        // Ends with both bars at exactly zero once the drain time has passed.
        ResetFills();
    }

    public void ResetFills()
    {
        if (fillImageOne)
            fillImageOne.fillAmount = 0f;

        if (fillImageTwo)
            fillImageTwo.fillAmount = 0f;
    }
}
