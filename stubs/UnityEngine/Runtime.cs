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
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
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
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Sink("Warning: " + message);
        public static void LogError(object message) => Sink("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => Sink("Exception: " + e);
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public enum SystemLanguage { English, Unknown }

    public static class Application
    {
        internal static string persistentDataPathValue = Path.Combine(Path.GetTempPath(), "game-data");
        public static string persistentDataPath => persistentDataPathValue;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath => AppContext.BaseDirectory;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";
        public static string identifier => "com.game.rhythm";
        public static string productName => "Game";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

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
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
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
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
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
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { doneCheck = () => true };
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 440;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        // Set by the host or a test for one frame at a time.
        public static readonly bool[] ButtonDown = new bool[3], Button = new bool[3], ButtonUp = new bool[3];
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }
        public static bool GetMouseButtonDown(int b) => ButtonDown[b];
        public static bool GetMouseButton(int b) => Button[b];
        public static bool GetMouseButtonUp(int b) => ButtonUp[b];
        public static bool GetKeyDown(KeyCode k) => KeysDown.Contains(k);
        public static bool GetKey(KeyCode k) => KeysDown.Contains(k);
        public static bool anyKeyDown => KeysDown.Count > 0 || ButtonDown.Any(b => b);
        public static Touch GetTouch(int i) => new Touch { position = mousePosition, phase = ButtonDown[0] ? TouchPhase.Began : ButtonUp[0] ? TouchPhase.Ended : TouchPhase.Stationary };
        public static bool multiTouchEnabled { get; set; }
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) { ButtonDown[i] = ButtonUp[i] = false; }
            KeysDown.Clear();
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string deviceModel => "Stand-in";
        public static string operatingSystem => "Android OS";
        public static int systemMemorySize => 4096;
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }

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
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void CallStatic(string method, params object[] args) => Dispatch(method, args);
        public T CallStatic<T>(string method, params object[] args) { object r = Dispatch(method, args); return r is T t ? t : default(T); }
        public void Call(string method, params object[] args) => Dispatch(method, args);
        public T Call<T>(string method, params object[] args) { object r = Dispatch(method, args); return r is T t ? t : default(T); }
        public T GetStatic<T>(string field) => default(T);
        object Dispatch(string method, object[] args)
            => StandIns.TryGetValue(className, out var f) ? f(method, args ?? new object[0]) : null;
        public void Dispose() { }
    }
}
