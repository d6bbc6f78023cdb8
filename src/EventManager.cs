/*
 * Runs a list of actions in order, each after its own delay from the previous one, and counts how
 * many have fired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManager : MonoBehaviour
{
    public List<TimedEvent> events = new List<TimedEvent>();
    public int eventsSent = 0;

    public void PlaySequence()
    {
        // Stops any running pass first so two sequences cannot interleave; eventsSent keeps
        // counting across restarts.
        StopAllCoroutines();
        StartCoroutine(RunSequence());
    }

    private IEnumerator RunSequence()
    {
        foreach (var e in events)
        {
            // Delays add up: entries with delays 1 and 2 fire at 1 s and 3 s.
            yield return new WaitForSeconds(e.delay);
            e.action.Invoke();
            eventsSent++;
        }
    }

    [System.Serializable]
    public class TimedEvent
    {
        public string name;
        public float delay;
        public UnityEvent action;
    }
}
