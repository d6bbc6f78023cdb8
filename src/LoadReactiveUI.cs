/*
 * Fades a UI image in or out and, while shown, slides an object along its local X axis according
 * to how fast a linked transform turns about one axis. ShowReactiveUI records the current angle as
 * a baseline and turns movement on. Each LateUpdate then converts the angle change since the last
 * frame into a clamped target speed, eases the actual speed toward it, and moves the object within
 * the X limits. HideReactiveUI turns movement off and fades out. Both use one coroutine handle, so
 * a new fade replaces any running one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadReactiveUI : MonoBehaviour
{
    [Header("UI Fade")]
    public Image uiImage;
    public float fadeTime = 1f;

    [Header("Object To Move")]
    public Transform objectToMove;

    [Header("Rotation Source")]
    public RotationLinker rotationLinker;
    public bool readTargetRotation = true;
    public bool invertMovement;

    public enum RotationAxis
    {
        X,
        Y,
        Z
    }

    public RotationAxis rotationAxis = RotationAxis.Y;

    [Header("X Movement Limits")]
    public float minX = -2f;
    public float maxX = 2f;

    [Header("Movement")]
    public float rotationSensitivity = 0.03f;
    public float maxSpeed = 5f;
    public float acceleration = 10f;
    public float deceleration = 8f;
    public float smoothAmount = 12f;

    [Header("Deadzone")]
    public float rotationDeadzone = 0.05f;

    [Header("Debug")]
    public bool debugLogs = false;

    /// <summary>
    /// Angle on the chosen axis from the previous frame, in degrees from 0 to 360 as eulerAngles
    /// reports it.
    /// </summary>
    private float lastRotation;
    private float currentSpeed;
    private float targetSpeed;

    /// <summary>
    /// Movement runs only between ShowReactiveUI and HideReactiveUI.
    /// </summary>
    private bool isActive = false;

    private Coroutine fadeRoutine;

    void Awake()
    {
        if (objectToMove == null)
        {
            objectToMove = transform;
        }

        // The image starts fully transparent until ShowReactiveUI fades it in.
        SetAlpha(0f);
    }

    void LateUpdate()
    {
        if (!isActive || objectToMove == null || rotationLinker == null)
        {
            return;
        }

        MoveFromRotationSpeed();
    }

    private void MoveFromRotationSpeed()
    {
        float currentRotation = GetRotationFromLinker();

        // DeltaAngle gives the shortest signed step, so a turn from 350 to 10 degrees counts as
        // +20 rather than -340.
        float rotationDelta = Mathf.DeltaAngle(lastRotation, currentRotation);
        lastRotation = currentRotation;

        if (invertMovement)
        {
            rotationDelta *= -1f;
        }

        // Jitter below the deadzone counts as no turn, so the speed decays instead of drifting.
        if (Mathf.Abs(rotationDelta) < rotationDeadzone)
        {
            rotationDelta = 0f;
        }

        // Degrees per frame become units per second: a 2 degree step in a 0.02 s frame at
        // sensitivity 0.03 gives 3. The 0.001 floor keeps a zero frame time from dividing by zero.
        targetSpeed =
            (rotationDelta * rotationSensitivity) /
            Mathf.Max(Time.deltaTime, 0.001f);

        targetSpeed = Mathf.Clamp(
            targetSpeed,
            -maxSpeed,
            maxSpeed
        );

        // Acceleration applies while a real speed is requested and deceleration once the target is
        // near zero, so starting and stopping can be tuned separately.
        float changeRate =
            Mathf.Abs(targetSpeed) > 0.01f
            ? acceleration
            : deceleration;

        currentSpeed = Mathf.MoveTowards(
            currentSpeed,
            targetSpeed,
            changeRate * Time.deltaTime
        );

        Vector3 position = objectToMove.localPosition;

        // The object aims for a clamped X, and Lerp then moves it only deltaTime times
        // smoothAmount of the way there each frame.
        float targetX = position.x + currentSpeed * Time.deltaTime;
        targetX = Mathf.Clamp(targetX, minX, maxX);

        position.x = Mathf.Lerp(
            position.x,
            targetX,
            Time.deltaTime * smoothAmount
        );

        objectToMove.localPosition = position;

        // Once X sits at a limit, speed pushing further out is dropped so it does not build up
        // while the object is pinned.
        if ((position.x <= minX && currentSpeed < 0f) ||
            (position.x >= maxX && currentSpeed > 0f))
        {
            currentSpeed = 0f;
        }

        if (debugLogs)
        {
            Debug.Log(
                $"[LoadReactiveUI] Rot: {currentRotation:F2} | Delta: {rotationDelta:F2} | Speed: {currentSpeed:F2} | X: {position.x:F2}",
                this
            );
        }
    }

    private float GetRotationFromLinker()
    {
        Transform source =
            readTargetRotation
            ? rotationLinker.target
            : rotationLinker.source;

        if (source == null)
        {
            // With no transform to read, the last angle is returned, so the delta is zero and the
            // speed falls off.
            return lastRotation;
        }

        Vector3 euler = source.eulerAngles;

        switch (rotationAxis)
        {
            case RotationAxis.X:
                return euler.x;

            case RotationAxis.Y:
                return euler.y;

            case RotationAxis.Z:
                return euler.z;
        }

        return euler.y;
    }

    public void ShowLoading()
    {
        ShowReactiveUI();
    }

    public void HideLoading()
    {
        HideReactiveUI();
    }

    public void ShowReactiveUI()
    {
        if (objectToMove == null)
        {
            objectToMove = transform;
        }

        // Seeding the baseline with the present angle keeps the first frame from treating the
        // whole current angle as one sudden turn.
        lastRotation = GetRotationFromLinker();

        currentSpeed = 0f;
        targetSpeed = 0f;

        isActive = true;

        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }

        fadeRoutine = StartCoroutine(FadeImage(1f));
    }

    public void HideReactiveUI()
    {
        // Clearing both speeds means the next show starts from rest; the object keeps its last X.
        isActive = false;

        currentSpeed = 0f;
        targetSpeed = 0f;

        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }

        fadeRoutine = StartCoroutine(FadeImage(0f));
    }

    private IEnumerator FadeImage(float targetAlpha)
    {
        if (uiImage == null)
        {
            yield break;
        }

        // Starting from the image's present alpha lets an interrupted fade continue smoothly; for
        // example, hiding at alpha 0.6 with fadeTime 1 goes from 0.6 to 0 over one second.
        float startAlpha = uiImage.color.a;
        float timer = 0f;

        while (timer < fadeTime)
        {
            timer += Time.deltaTime;

            float percent =
                fadeTime <= 0
                ? 1f
                : timer / fadeTime;

            float newAlpha =
                Mathf.Lerp(
                    startAlpha,
                    targetAlpha,
                    percent
                );

            SetAlpha(newAlpha);

            yield return null;
        }

        // Setting the exact target afterwards covers the last frame's overshoot, and it is the
        // only step when fadeTime is zero or less, because the loop then never runs.
        SetAlpha(targetAlpha);
    }

    private void SetAlpha(float alpha)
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
