using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppClose : MonoBehaviour
{
    // List to hold references to DontDestroyOnLoad objects
    public List<GameObject> dontDestroyObjects = new List<GameObject>();

    public void ReloadCurrentScene()
    {
        // Find all DontDestroyOnLoad objects
        FindDontDestroyObjects();

        Scene activeScene = SceneManager.GetActiveScene();

        // Move DontDestroyOnLoad objects back to the active scene
        foreach (GameObject obj in dontDestroyObjects)
        {
            // Objects moved into the active scene are unloaded with it by the Single-mode load.
            SceneManager.MoveGameObjectToScene(obj, activeScene);
        }

        // Reload the current scene
        Debug.Log($"Reloading scene: {activeScene.name}");
        SceneManager.LoadScene(activeScene.buildIndex, LoadSceneMode.Single);
    }

    private void FindDontDestroyObjects()
    {
        dontDestroyObjects.Clear();

        // Create a temporary GameObject to access the DontDestroyOnLoad scene
        GameObject temp = new GameObject();
        // DontDestroyOnLoad moves the temporary object into the hidden DontDestroyOnLoad scene,
        // and reading its scene is how that scene is reached.
        DontDestroyOnLoad(temp);
        Scene dontDestroyScene = temp.scene;
        // Destroy is deferred to the end of the frame, so temp is still listed among the root
        // objects below.
        Destroy(temp);

        // Get all root GameObjects in the DontDestroyOnLoad scene
        GameObject[] rootObjects = dontDestroyScene.GetRootGameObjects();

        foreach (GameObject obj in rootObjects)
        {
            dontDestroyObjects.Add(obj);
        }
    }

    public void CloseApp()
    {
        Debug.Log("Application is closing...");

        // Quit the application
        Application.Quit();

    }
}
