// Stand-in for the Unity engine (UnityEngine): Time, Input, Application, Screen, SystemInfo, PlayerPrefs
// (a JSON file in $HOME), Debug, GUIUtility, Camera, Canvas and WWWForm.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)EngineHost.clock.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => EngineHost.clock.Elapsed.TotalSeconds;

        internal static void BeginFrame(double now)
        {
            deltaTime = frameCount == 0 ? 1f / 30f : (float)now - time;
            time = (float)now;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = 0f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    /// <summary>Keys pressed by the host (EngineHost.PressKey); no touches, no mouse.</summary>
    public static class Input
    {
        private static readonly ConcurrentQueue<(KeyCode key, float seconds)> presses = new ConcurrentQueue<(KeyCode, float)>();
        private static readonly Dictionary<KeyCode, float> held = new Dictionary<KeyCode, float>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool anyKey => held.Count > 0;
        public static int touchCount => 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void Press(KeyCode key, float seconds) => presses.Enqueue((key, seconds));

        internal static void BeginFrame()
        {
            down.Clear();
            foreach (KeyCode key in held.Where(k => Time.time >= k.Value).Select(k => k.Key).ToArray()) held.Remove(key);
            while (presses.TryDequeue(out var press))
            {
                held[press.key] = Time.time + press.seconds;
                down.Add(press.key);
            }
        }

        internal static void Reset()
        {
            while (presses.TryDequeue(out _)) { }
            held.Clear();
            down.Clear();
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        /// <summary>
        /// These are fixed values, whereas Unity reports the real platform, the version from the
        /// player settings and the live network state.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// OpenURL and ExternalEval only log their argument, and Quit only raises a flag for the
        /// host. Unity opens the URL, runs the script in the page or quits the player.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void ExternalEval(string script) => Debug.Log("ExternalEval: " + script);
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed, whereas Unity reports the actual screen. Setting sleepTimeout here
        /// changes nothing but the stored value.
        /// </summary>
        public static int width => 1366;
        public static int height => 768;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        private const string Key = "unity.deviceUniqueIdentifier";

        /// <summary>A GUID made once and kept in PlayerPrefs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                // The id is a random GUID, so deleting the prefs file gives a new one; Unity
                // derives this id from the device.
                string id = PlayerPrefs.GetString(Key);
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(Key, id);
                }
                return id;
            }
        }
    }

    /// <summary>Kept in $HOME/.casino-playerprefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static JObject data;
        private static string file;

        internal static string Home => Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        internal static void Reset()
        {
            lock (gate) data = null;
        }

        private static JObject Data
        {
            get
            {
                if (data == null)
                {
                    file = Path.Combine(Home, ".casino-playerprefs.json");
                    data = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                }
                return data;
            }
        }

        private static JToken Get(string key)
        {
            lock (gate) return Data[key];
        }

        private static void Set(string key, JToken value)
        {
            lock (gate)
            {
                Data[key] = value;
                // Unity keeps changes in memory until Save is called or the player quits, while
                // here each Set rewrites the file.
                Save();
            }
        }

        public static string GetString(string key, string defaultValue = "") => Get(key) is JValue v && v.Type == JTokenType.String ? (string)v : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Get(key) != null;

        public static void Save()
        {
            lock (gate) File.WriteAllText(file ?? Path.Combine(Home, ".casino-playerprefs.json"), Data.ToString(Formatting.Indented));
        }
    }

    /// <summary>Writes to stderr and to EngineHost.Log.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(Text(message));
        public static void LogWarning(object message) => Write("Warning: " + Text(message));
        public static void LogError(object message) => Write("Error: " + Text(message));
        public static void LogException(Exception exception) => Write("Error: " + exception);

        private static string Text(object message) => message?.ToString() ?? "Null";

        private static void Write(string line)
        {
            lock (EngineHost.Log) EngineHost.Log.Add(line);
            Console.Error.WriteLine(line);
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }

        /// <summary>The first active camera, or one made on demand (kept across scene loads).</summary>
        public static Camera main
        {
            get
            {
                // Unity returns null when no enabled camera is tagged MainCamera; this getter
                // never returns null and looks at no tag.
                Camera camera = FindObjectOfType<Camera>();
                if (camera != null) return camera;
                var go = new GameObject("Main Camera");
                DontDestroyOnLoad(go);
                return go.AddComponent<Camera>();
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        /// <summary>
        /// This body is empty, whereas Unity rebuilds pending canvas layouts here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Form fields for a POST. Unity encodes them itself; here WebServices reads them
    /// (fields, binaryFields: members of this stand-in only) and builds the multipart body.</summary>
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> textFields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

        public IReadOnlyList<KeyValuePair<string, string>> fields => textFields;
        public IReadOnlyList<KeyValuePair<string, byte[]>> binaryFields => files;

        public void AddField(string fieldName, string value) => textFields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
    }
}
