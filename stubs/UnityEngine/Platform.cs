// Stand-in for the Unity engine: the device — log lines, Application, Screen, Cursor,
// Input set by the host, PlayerPrefs in a JSON file, Resources from JSON files, Android calls,
// Analytics and the Unity Ads service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public enum SystemLanguage { Chinese, English, ChineseSimplified, ChineseTraditional }

    public static class Application
    {
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English;
        public static void Quit() => PlayerLoop.quitRequested = true;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        public static void ExternalCall(string functionName, params object[] args) =>
            Console.WriteLine("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Cursor { public static bool visible { get; set; } = true; }

    public enum KeyCode { Escape = 27 }
    public struct Touch { public Vector2 position { get; set; } }

    // Input for the next frame is set by the host and cleared at the end of that frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static bool mouseUp;
        public static Vector3 mousePosition { get; private set; }
        // Fingers held on the screen (Easy Touch's sticks), in the order they went down; a tap is one
        // more finger in the frame its button goes up.
        internal static readonly List<Vector2> held = new List<Vector2>();
        public static int touchCount => held.Count == 0 ? 0 : held.Count + (mouseUp ? 1 : 0);
        public static Touch GetTouch(int index) => new Touch { position = index < held.Count ? held[index] : (Vector2)mousePosition };
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static void SetKeyUp(KeyCode key) => keysUp.Add(key);
        public static void SetMouseUp(Vector3 screenPosition) { mouseUp = true; mousePosition = screenPosition; }
        internal static void EndFrame() { keysUp.Clear(); mouseUp = false; }
    }

    // Saved in the JSON file named by PLAYERPREFS (default PlayerPrefs.json), written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedPath;
        static string path => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.json";
        // Read once for each file named by PLAYERPREFS.
        static Dictionary<string, object> P => prefs != null && loadedPath == path ? prefs : prefs = (loadedPath = path) != null && File.Exists(path)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new Dictionary<string, object>();
        public static bool HasKey(string key) => P.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => P.TryGetValue(key, out var v) && (v is int || v is long) ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => P.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { P[key] = value; Save(); }
        public static void SetString(string key, string value) { P[key] = value; Save(); }
        public static void DeleteKey(string key) { P.Remove(key); Save(); }
        public static void DeleteAll() { P.Clear(); Save(); }
        public static void Save()
        {
            File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(P));
            File.Move(path + ".tmp", path, true);
        }
    }

    // Resources/<name>.json beside the program: a component's public fields, or for a GameObject a map
    // from component type names to their fields (an array gives several components of that type).
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings
        { ObjectCreationHandling = ObjectCreationHandling.Replace, Converters = { new ArtConverter() } });

        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(path, out var o)) return o as T;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var data = JToken.Parse(File.ReadAllText(file));
            var go = PlayerLoop.MakeAsset(new GameObject(path));
            if (typeof(T) == typeof(GameObject))
                foreach (var p in ((JObject)data).Properties())
                {
                    var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p.Name)).First(t => t != null);
                    foreach (var d in p.Value is JArray a ? a.ToArray() : new[] { p.Value }) Fill(go.AddComponent(type), d);
                }
            else Fill(go.AddComponent(typeof(T)), data);
            loaded[path] = typeof(T) == typeof(GameObject) ? go : go.GetComponent<T>();
            return loaded[path] as T;
        }

        static void Fill(Component c, JToken data) { using (var r = data.CreateReader()) json.Populate(r, c); }

        // An art field given as a string becomes a blank placeholder of that name.
        sealed class ArtConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                if (r.TokenType == JsonToken.Null) return null;
                var n = (string)r.Value;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    var go = PlayerLoop.MakeAsset(new GameObject(n));
                    return t == typeof(GameObject) ? go : go.AddComponent(t);
                }
                var o = (Object)Activator.CreateInstance(t);
                o.name = n;
                return o;
            }
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => w.WriteValue(((Object)v).name);
        }
    }

    public class AndroidJavaObject
    {
        readonly string cls;
        public AndroidJavaObject(string className, params object[] args) : this(className, false)
        {
            Console.WriteLine("AndroidJavaObject " + className + "(" + string.Join(", ", args) + ")");
        }
        internal AndroidJavaObject(string className, bool quiet) { cls = className; }
        public void Call(string methodName, params object[] args) => Console.WriteLine("AndroidJava " + cls + "." + methodName + "(" + string.Join(", ", args) + ")");
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Ret<T>(methodName); }
        public T GetStatic<T>(string fieldName) { Console.WriteLine("AndroidJava " + cls + "." + fieldName); return typeof(T) == typeof(string) ? (T)(object)(cls + "." + fieldName) : Ret<T>(fieldName); }
        static T Ret<T>(string n) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(n, true) : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { Console.WriteLine("AndroidJavaClass " + className); }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Console.WriteLine("Analytics " + customEventName + " " + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value)));
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback { get; set; } }

    // Plain ad service: ready once initialised; showing logs the zone and reports Finished, or the
    // result a test sets.
    public static class Advertisement
    {
        public static ShowResult result = ShowResult.Finished;
        public static bool isSupported => true;
        // Initialising takes three seconds of game time, as the ad service's start does; then ads are ready.
        static float readyAt = -1;
        public static bool isInitialized => readyAt >= 0 && Time.time >= readyAt;
        public static void Initialize(string gameId, bool testMode) { if (readyAt < 0) readyAt = Time.time + 3; }
        public static bool IsReady(string placementId) => isInitialized;
        public static void Show(string placementId, ShowOptions showOptions = null)
        {
            Console.WriteLine("Advertisement " + placementId);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
