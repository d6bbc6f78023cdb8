// Stand-in for Unity's runtime services (Time, Input, Debug, Application, QualitySettings, Screen,
// PlayerPrefs): what the host sets or reads in place of the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time => (float)Host.now;

        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        Space,
        T
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly List<Touch> touches = new List<Touch>();
        public static bool mouseHeld;
        private static bool mouseWasHeld;

        public static Vector3 mousePosition { get; set; }

        public static bool touchSupported { get; set; }

        public static int touchCount => touches.Count;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>
        /// Only button 0 can read as held here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseHeld && !mouseWasHeld;

        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseHeld && mouseWasHeld;

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseWasHeld = mouseHeld;
        }

        internal static void Reset()
        {
            EndFrame();
            touches.Clear();
            mouseHeld = mouseWasHeld = touchSupported = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.WriteLine("Log: " + message);

        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static event Action quitting;

        /// <summary>
        /// This only raises quitting and the process keeps running, unlike a Unity player, which
        /// closes.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public static class QualitySettings
    {
        private static int level;

        static QualitySettings() => Reset();

        /// <summary>
        /// These six names are fixed here, whereas Unity reads its quality levels from the
        /// project's settings.
        /// </summary>
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static int vSyncCount { get; set; }

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Math.Clamp(index, 0, names.Length - 1);
        }

        internal static void Reset()
        {
            level = names.Length - 1;
            vSyncCount = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("PLAYER_DATA_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ShoeDisplay"), "PlayerPrefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(line => line.Split('\t')).ToDictionary(pair => pair[0], pair => pair[1])
                        : new Dictionary<string, string>();
                }

                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.TryGetValue(key, out string value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>
        /// Only this call writes the file here, whereas Unity also writes PlayerPrefs on quit.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "\t" + pair.Value));
        }
    }
}
