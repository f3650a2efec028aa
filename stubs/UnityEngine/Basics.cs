// Stand-in for Unity's value types and static services (time, random, input, player prefs,
// resources, application). Time advances only with the frames that the host runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0f) { }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public override string ToString() { return string.Format("({0}, {1}, {2})", x, y, z); }
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero { get { return new Vector2(); } }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f); } }
        public static Color red { get { return new Color(1f, 0f, 0f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public static class Mathf
    {
        public static float InverseLerp(float a, float b, float value)
        {
            if (a == b) return 0f;
            return Math.Clamp((value - a) / (b - a), 0f, 1f);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; realtimeSinceStartup += dt; frameCount++; }
        internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0f; frameCount = 0; }
    }

    public static class Random
    {
        static System.Random s_random = new System.Random();
        public static void InitState(int seed) { s_random = new System.Random(seed); }
        /// <summary>Integer range: max is exclusive.</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
        /// <summary>Float range: both ends inclusive.</summary>
        public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
    }

    public enum KeyCode { None, Escape, Q }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_released = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_thisFrame = new HashSet<KeyCode>();
        /// <summary>The host releases a key; GetKeyUp answers it during the next frame.</summary>
        public static void ReleaseKey(KeyCode key) { s_released.Add(key); }
        public static bool GetKeyUp(KeyCode key) { return s_thisFrame.Contains(key); }
        internal static void BeginFrame() { s_thisFrame.UnionWith(s_released); s_released.Clear(); }
        internal static void EndFrame() { s_thisFrame.Clear(); }
    }

    /// <summary>Kept in a plain-text file under Application.persistentDataPath, one
    /// "key=value" line each, written at the end of every frame and on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string s_loadedFrom;
        static bool s_dirty;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null && s_loadedFrom == FilePath) return s_values;
                s_loadedFrom = FilePath;
                s_values = new Dictionary<string, string>();
                if (File.Exists(s_loadedFrom))
                    foreach (string line in File.ReadAllLines(s_loadedFrom))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) s_values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                    }
                return s_values;
            }
        }

        static void Set(string key, string value) { Values[key] = value; s_dirty = true; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            int i;
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_dirty |= Values.Remove(key); }

        public static void Save()
        {
            if (!s_dirty) return;
            s_dirty = false;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// In this stub it is a plain field the host can set, defaulting to a save folder in the
        /// working directory. Unity's is a read-only property chosen by the platform.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.CurrentDirectory, "save");
        /// <summary>Reachable unless the host says otherwise.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; }
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested;

        /// <summary>
        /// The address is only recorded in openedURLs and printed here, whereas Unity hands it to
        /// the system.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); Console.WriteLine("[open url] " + url); }
        /// <summary>
        /// This only sets quitRequested, and Engine.Frame never reads it, so frames go on; Unity
        /// closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; Console.WriteLine("[quit requested]"); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The model name is fixed here, where Unity reports the device's own.
        /// </summary>
        public static string deviceModel { get { return "StandInPhone"; } }
        public static string deviceName { get { return Environment.MachineName; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 here, where Unity reports the current screen size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public struct LayerMask
    {
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// Only these built-in names are known, so a layer added in a project's settings gives -1
        /// here, unlike in Unity.
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_layers, layerName); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Loads from the Resources folder beside the program: text files as TextAsset,
    /// images as Texture2D. A path with no file is a prefab: a blank template named after the
    /// path's last part, which the prefab builders that the host registered complete.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
        static readonly List<KeyValuePair<string, Action<GameObject>>> s_prefabs = new List<KeyValuePair<string, Action<GameObject>>>();

        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The host's prefab data: the first builder whose path matches (a path ending in "/"
        /// matches the prefabs of that folder) completes the template.</summary>
        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            s_prefabs.Add(new KeyValuePair<string, Action<GameObject>>(path, build));
        }

        public static Object Load(string path)
        {
            Object found;
            if (s_loaded.TryGetValue(path, out found) && found) return found;
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            string name = Path.GetFileName(path);
            if (file == null)
            {
                GameObject go = new GameObject(name, true);
                foreach (KeyValuePair<string, Action<GameObject>> p in s_prefabs)
                    if (path == p.Key || p.Key.EndsWith("/") && path.StartsWith(p.Key)) { p.Value(go); break; }
                found = go;
            }
            else if (file.EndsWith(".png") || file.EndsWith(".jpg"))
            {
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(File.ReadAllBytes(file));
                found = tex;
            }
            else found = new TextAsset { text = File.ReadAllText(file) };
            found.name = name;
            s_loaded[path] = found;
            return found;
        }

        /// <summary>A missing clip or texture loads as a blank one named after the path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            T found = Load(path) as T;
            if (found == null && (typeof(T) == typeof(AudioClip) || typeof(T) == typeof(Texture2D)))
            {
                found = (T)Activator.CreateInstance(typeof(T), typeof(T) == typeof(Texture2D) ? new object[] { 4, 4 } : new object[0]);
                found.name = Path.GetFileName(path);
                s_loaded[path] = found;
            }
            return found;
        }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        public bool active;
        public string text;
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            // The keyboard type is ignored and nothing appears on screen. The object stays active
            // with the given text until the caller changes it, whereas Unity's keyboard closes
            // when the user finishes.
            return new TouchScreenKeyboard { text = text, active = true };
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Ends the frame, destroys what DontDestroyOnLoad did not keep and builds the scene.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
        /// <summary>
        /// A name with no registered scene gives -1, which Frame treats as no request, so nothing
        /// loads and nothing is logged; Unity logs an error instead.
        /// </summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(Engine.SceneIndex(sceneName)); }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) { return Engine.SceneIndex(System.IO.Path.GetFileNameWithoutExtension(scenePath)); }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Stand-in marker: the game imports this namespace and uses nothing from it.</summary>
    internal static class NamespaceMarker { }
}
