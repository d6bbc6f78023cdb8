/*
 * Fires its event once, delay seconds after the component starts; WaitForSeconds uses scaled time,
 * so a time scale of zero holds it back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class LoadOnStart : MonoBehaviour
{
    [Header("Settings")]
    public float delay = 10f;

    [Header("Event")]
    public UnityEvent onDelayFinished;

    void Start()
    {
        StartCoroutine(WaitAndTrigger());
    }

    private IEnumerator WaitAndTrigger()
    {
        yield return new WaitForSeconds(delay);
        onDelayFinished?.Invoke();
    }
}
