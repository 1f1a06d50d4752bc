// Stand-in for the Unity engine: Time, PlayerPrefs, Application, Debug, Physics, SceneManagement, Analytics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    // driven by EngineHost.Frame(deltaTime); deterministic
    public static class Time
    {
        /// <summary>
        /// Imitates Unity's runtime services. The host drives Time by calling Advance once a frame.
        /// PlayerPrefs keeps typed string values in a JSON file that is reloaded when
        /// persistentDataPath changes. Debug writes to the console and keeps errors in a list, and
        /// Physics answers ray queries against box colliders. Application and SceneManager hold
        /// values the host sets, and Analytics only prints.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Grows by the frame time passed to Advance, not by the real clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Same as time here; Unity's restarts from zero when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    // kept in <persistentDataPath>/PlayerPrefs.json, written through on every change so it survives a restart
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static string _path;

        static Dictionary<string, string> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values == null || path != _path)
                {
                    _path = path;
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        internal static void Unload() => _values = null;

        static string Get(string key, char kind) => Values.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(2) : null;
        static void Set(string key, char kind, string value) { Values[key] = kind + ":" + value; Save(); }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static int GetInt(string key, int defaultValue = 0)
            => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f)
            => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value);
        public static void Save()
        {
            var values = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonSerializer.Serialize(values));
        }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, WindowsEditor, OSXEditor, LinuxEditor, Android, IPhonePlayer, WebGLPlayer }

    // paths, version, identifier, isEditor and platform are set by the host
    public static class Application
    {
        public static bool isEditor { get; set; }
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.standin.game";
        public static string productName { get; set; } = "Game";
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Only prints the URL; Unity opens it with the platform's default handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        /// <summary>
        /// Only sets quitRequested and prints; the Unity player exits.
        /// </summary>
        public static void Quit() { quitRequested = true; Console.WriteLine("Application.Quit"); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    // to the console; errors, failed asserts and exceptions are also kept in Debug.errors (cleared by EngineHost.Reset)
    public static class Debug
    {
        public static readonly List<string> errors = new List<string>();
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) { errors.Add(message?.ToString()); Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) { errors.Add(exception.ToString()); Console.Error.WriteLine(exception); }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
        /// <summary>
        /// Empty here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; set; }
        public Transform transform => collider ? collider.transform : null;
    }

    // a ray meets the enabled box colliders of active objects in the layers asked, as boxes along the axes (the level's blocks
    // turn by quarter turns only); the other queries hit nothing
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            int n = 0;
            Vector3 d = direction.normalized;
            foreach (var box in EngineHost.SceneObjects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.GetComponents<BoxCollider>()))
            {
                Vector3 c = box.transform.TransformPoint(box.center), h = Vector3.Scale(box.size, box.transform.lossyScale) / 2;
                // Because near starts at 0, a box that contains the origin is hit at distance 0;
                // Unity does not detect colliders that the ray starts inside.
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    float a = (c[i] - Math.Abs(h[i]) - origin[i]) / d[i], b = (c[i] + Math.Abs(h[i]) - origin[i]) / d[i];
                    if (float.IsNaN(a) || float.IsNaN(b)) far = -1; // along the face plane: counted as a miss
                    near = Math.Max(near, Math.Min(a, b));
                    far = Math.Min(far, Math.Max(a, b));
                }
                if (box.enabled && near <= far && n < results.Length) results[n++] = new RaycastHit { collider = box, distance = near, point = origin + d * near };
            }
            return n;
        }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers) => 0;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers) { hitInfo = default; return false; }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers) => new RaycastHit[0];
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => true;
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    // the host sets the active scene's name; LoadScene only records the name
    public static class SceneManager
    {
        public static string activeSceneName { get; set; } = "";
        public static Scene GetActiveScene() => new Scene { name = activeSceneName };
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            activeSceneName = sceneName;
            Debug.Log("LoadScene: " + sceneName);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
            => CustomEvent(customEventName, new Dictionary<string, object>());
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? "" : string.Join(", ", eventData.Select(p => $"{p.Key}={p.Value}"));
            Console.WriteLine($"Analytics: {customEventName} {{{data}}}");
            return AnalyticsResult.Ok;
        }
    }
}
