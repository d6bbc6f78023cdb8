/*
 * Makes a target transform follow a source transform's rotation, keeping the relative rotation the
 * two had when the offset was captured. It either copies the rotation exactly or eases toward it
 * each frame.
 */
using UnityEngine;

public class RotationLinker : MonoBehaviour
{
    [Header("Source")]
    public Transform source;

    [Header("Target")]
    public Transform target;

    [Header("Settings")]
    public bool smoothRotation = true;
    public float lerpSpeed = 10f;

    private Quaternion startingOffset;
    private bool hasOffset;

    void Start()
    {
        CaptureOffset();
    }

    void LateUpdate()
    {
        if (source == null || target == null)
        {
            return;
        }

        Quaternion desiredRotation =
            source.rotation * startingOffset;

        if (smoothRotation)
        {
            // Each frame Slerp covers deltaTime times lerpSpeed of the remaining angle; at a
            // lerpSpeed of 10 and 60 fps that is about a sixth.
            target.rotation =
                Quaternion.Slerp(
                    target.rotation,
                    desiredRotation,
                    Time.deltaTime * lerpSpeed
                );
        }
        else
        {
            target.rotation = desiredRotation;
        }
    }

    [ContextMenu("Capture Offset")]
    public void CaptureOffset()
    {
        if (source == null || target == null)
        {
            return;
        }

        // Multiplying this offset back onto the source rotation reproduces the target rotation at
        // capture time.
        startingOffset =
            Quaternion.Inverse(source.rotation)
            * target.rotation;

        hasOffset = true;
    }
}
