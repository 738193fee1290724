// Stand-in for the Unity engine's runtime services: Time, Debug, Application, PlayerPrefs (kept in a file in the data
// folder), Resources (files under Resources/ beside the program; missing art is a blank placeholder), Screen, Input
// (set by the host for one frame), the inspector attributes, and AndroidJavaClass (hands calls to registered stand-ins).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Smoothing is not modelled, so this equals deltaTime, and realtimeSinceStartup follows
        /// the advanced unscaled time instead of the real clock as in Unity.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => Engine.frameCount;
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
    }

    public static class Debug
    {
        /// <summary>Where Debug.Log writes; standard output unless the host or a test says otherwise.</summary>
        public static Action<string> Sink = Console.WriteLine;
        public static void Log(object message) => Sink(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Sink("Warning: " + message);
        public static void LogError(object message) => Sink("Error: " + message);
        public static void LogException(Exception e) => Sink("Exception: " + e);
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        internal static string persistentDataPathValue = Path.Combine(Path.GetTempPath(), "game-data");
        public static string persistentDataPath => persistentDataPathValue;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isPlaying => true;
        /// <summary>
        /// Platform and version are fixed here, whatever the machine, while Unity reports the
        /// platform the player runs on and the project's version.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = 60;
        /// <summary>
        /// Only logs the address; Unity opens it in the browser, and Quit here only raises a flag
        /// for the host.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }
        /// <summary>
        /// Every change is written to the file at once, while Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, object value) { values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0)
            => values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0)
            => values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "")
            => values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(byte[] data) { this.data = data; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
    }

    public static class Resources
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (type == typeof(TextAsset)) return null;
            if (Engine.Prefabs.TryGetValue(path, out Func<GameObject> build) && (type == typeof(Object) || type == typeof(GameObject)))
            {
                if (!Engine.builtPrefabs.TryGetValue(path, out GameObject prefab) || prefab == null)
                    Engine.builtPrefabs[path] = prefab = build();
                return prefab;
            }
            if (type == typeof(Object)) type = typeof(GameObject);
            return Placeholder.Make(type, Path.GetFileName(path));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920, whereas Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        // Set by the host or a test for one frame at a time.
        public static readonly bool[] ButtonDown = new bool[3], Button = new bool[3], ButtonUp = new bool[3];
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }
        public static bool GetMouseButtonDown(int b) => ButtonDown[b];
        public static bool GetMouseButton(int b) => Button[b];
        public static bool GetKeyDown(KeyCode k) => KeysDown.Contains(k);
        public static bool anyKeyDown => KeysDown.Count > 0 || ButtonDown.Any(b => b);
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) { ButtonDown[i] = ButtonUp[i] = false; }
            KeysDown.Clear();
        }
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
    }

    /// <summary>Calls into Java classes go to the stand-in registered for that class name, if any; otherwise nothing happens.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Stand-ins for Java classes: (method, arguments) → result.</summary>
        public static readonly Dictionary<string, Func<string, object[], object>> StandIns = new Dictionary<string, Func<string, object[], object>>();
        readonly string className;
        /// <summary>
        /// Constructor arguments are ignored and no Java object is made; Dispose does nothing here,
        /// while in Unity it releases the Java reference.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void CallStatic(string method, params object[] args) => Dispatch(method, args);
        public T CallStatic<T>(string method, params object[] args) { object r = Dispatch(method, args); return r is T t ? t : default(T); }
        object Dispatch(string method, object[] args)
            => StandIns.TryGetValue(className, out var f) ? f(method, args ?? new object[0]) : null;
        public void Dispose() { }
    }
}
