// Stand-in for Unity's scene management: the host adds its build's scenes, each with the code that fills
// it in place of the scene file.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public class Scene
    {
        internal UnityAction fill;

        public string name { get; internal set; }

        public int buildIndex { get; internal set; } = -1;

        public GameObject[] GetRootGameObjects()
        {
            return Host.objects.Where(go => go.transform.parent == null && go.sceneField == this).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly Scene dontDestroyScene = new Scene { name = "DontDestroyOnLoad" };
        private static readonly List<Scene> buildScenes = new List<Scene>();
        private static Scene activeScene = new Scene { name = "Untitled" };

        public static void AddToBuild(string name, UnityAction fill)
        {
            buildScenes.Add(new Scene { name = name, buildIndex = buildScenes.Count, fill = fill });
        }

        public static Scene GetActiveScene() => activeScene;

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            go.sceneField = scene;
        }

        /// <summary>
        /// Unlike Unity, where LoadScene finishes loading in the next frame, this stub destroys the
        /// old scene's root objects and runs the new scene's fill before the call returns.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            foreach (GameObject go in Host.objects.Where(go => go.transform.parent == null && go.sceneField != dontDestroyScene).ToArray())
                Host.DestroyNow(go);

            activeScene = buildScenes[sceneBuildIndex];
            activeScene.fill();
        }

        internal static void Reset()
        {
            buildScenes.Clear();
            activeScene = new Scene { name = "Untitled" };
        }
    }
}
