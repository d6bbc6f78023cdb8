// Stand-in for the Unity player loop: the host (the example, the tests) steps frames and starts new runs.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static double now;

        /// <summary>
        /// Unity advances frames by itself, but here nothing moves until the host calls Frame. Each
        /// call is one frame of the given length, and Time.deltaTime keeps that value until the
        /// next call.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            Time.frameCount++;

            foreach (MonoBehaviour behaviour in Live())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }

            Send("Update");

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.Due)
                    coroutine.Step();
            }

            coroutines.RemoveAll(c => c.done);
            Send("LateUpdate");

            while (destroyQueue.Count > 0)
            {
                Object target = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(target);
            }

            Input.EndFrame();
        }

        /// <summary>
        /// Unity has no such call. Reset marks every object destroyed and returns time, input,
        /// scene, settings and screen state to starting values, so each run begins alike.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }

            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            now = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            Input.Reset();
            SceneManager.Reset();
            PlayerPrefs.values = null;
            Application.targetFrameRate = -1;
            QualitySettings.Reset();
            Screen.SetResolution(1920, 1080, false);
        }

        internal static void DestroyNow(Object target)
        {
            if (!target)
                return;

            if (target is GameObject go)
            {
                go.SetActive(false);

                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);

                foreach (Component component in go.components.ToArray())
                    DestroyNow(component);

                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else
            {
                Component component = (Component)target;

                if (component is MonoBehaviour behaviour)
                {
                    if (behaviour.isActiveAndEnabled)
                        behaviour.Activate(false);

                    if (behaviour.awoken)
                        behaviour.Send("OnDestroy");
                }

                component.gameObject.components.Remove(component);
            }

            target.destroyed = true;
        }

        private static MonoBehaviour[] Live() => Object.FindObjectsOfType<MonoBehaviour>();

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Live())
            {
                if (behaviour.isActiveAndEnabled)
                    behaviour.Send(message);
            }
        }
    }
}
