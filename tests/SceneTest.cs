/*
 * Base class for xUnit scene tests. Each test's constructor points PLAYER_DATA_PATH at a temp
 * folder, removes any PlayerPrefs.txt left there, resets Host and redirects Console output into a
 * StringWriter that tests read; Dispose restores the original writer. Helpers create components,
 * advance frames, set fields by name through reflection and compare rotations with a tolerance.
 * Parallel runs are disabled because the environment variable, Console and Host are shared static
 * state.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
    protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "shoe-display-tests");
    protected readonly StringWriter console = new StringWriter();
    /// <summary>
    /// Captured before the constructor redirects Console, so Dispose can restore it.
    /// </summary>
    private readonly TextWriter consoleOut = Console.Out;

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("PLAYER_DATA_PATH", DataPath);
        // CreateDirectory guarantees the folder exists, so Delete cannot fail on a missing
        // directory; a missing file is not an error.
        File.Delete(Directory.CreateDirectory(DataPath).FullName + "/PlayerPrefs.txt");
        Host.Reset();
        Console.SetOut(console);
    }

    public void Dispose()
    {
        Console.SetOut(consoleOut);
    }

    protected static T Make<T>(string name = "Object", Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    protected static T Build<T>(Action<T> setup, string name = "Object") where T : Component
    {
        GameObject go = new GameObject(name);
        // Under Unity rules, an inactive object defers Awake and OnEnable until activation, so
        // setup can wire fields before the component first runs.
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>
    /// At the default step, eight frames simulate one second.
    /// </summary>
    protected static void Frames(int count, float deltaTime = 0.125f)
    {
        for (int i = 0; i < count; i++)
            Host.Frame(deltaTime);
    }

    protected static void Set(object target, string field, object value)
    {
        // An unknown field name makes GetField return null, so this throws instead of silently
        // skipping.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    protected static void AssertRotation(Quaternion expected, Quaternion actual)
    {
        Assert.True(Quaternion.Angle(expected, actual) < 0.1f, $"expected {expected.eulerAngles}, was {actual.eulerAngles}");
    }
}
