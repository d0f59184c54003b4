// Stand-in for the Unity engine (UnityEngine): Time, Debug, Input, Event, Screen, Application, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime, realtimeSinceStartup;
        public static float timeScale = 1f, fixedDeltaTime = 0.02f;
        public static int frameCount;
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeSinceLevelLoad { get { return time; } }
        internal static void ResetAll() { deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Break() { }
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static List<Event> events = new List<Event>();
        public static Vector3 mousePosition;
        public static int touchCount { get { return 0; } }

        // host-facing (not Unity API)
        public static void Press(KeyCode k)
        {
            held.Add(k); down.Add(k);
            if (k < KeyCode.Mouse0)
                events.Add(new Event { type = EventType.KeyDown, keyCode = k, shift = held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift) });
        }
        public static void Release(KeyCode k)
        {
            held.Remove(k); up.Add(k);
            if (k < KeyCode.Mouse0) events.Add(new Event { type = EventType.KeyUp, keyCode = k });
        }
        public static void SetAxis(string name, float v) { axes[name] = v; }

        internal static List<Event> TakeEvents() { List<Event> r = events; events = new List<Event>(); return r; }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void ResetAll() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); events.Clear(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool GetMouseButton(int b) { return held.Contains(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonDown(int b) { return down.Contains(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonUp(int b) { return up.Contains(KeyCode.Mouse0 + b); }
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }

    public class Event
    {
        public static Event current;
        public EventType type;
        public KeyCode keyCode;
        public bool shift;
        public char character;
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag; } }
        public void Use() { }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 96f; } }
        public static int sleepTimeout;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
        public static Color ambientLight = Color.gray;
        public static bool fog;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public class AsyncOperation : YieldInstruction
    {
        internal int level = -1, frames;
        public bool isDone;
        public float progress;
        public bool allowSceneActivation = true;
        public int priority;
        internal void Tick()
        {
            if (isDone) return;
            frames++;
            progress = frames == 1 ? 0.5f : 0.9f;
            if (frames >= 3 && allowSceneActivation)
            {
                if (level >= 0) EngineLoop.LoadScene(level);
                progress = 1f;
                isDone = true;
            }
        }
    }

    public static class Application
    {
        public static int loadedLevel;
        public static int targetFrameRate = -1;
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version { get { return "1.0"; } }
        public static string persistentDataPath { get { return Directory.GetCurrentDirectory(); } }
        public static SystemLanguage systemLanguage
        {
            get
            {
                string n = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                string e = System.Globalization.CultureInfo.CurrentUICulture.EnglishName;
                switch (n)
                {
                    case "en": return SystemLanguage.English;
                    case "ru": return SystemLanguage.Russian;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "zh": return e.Contains("Traditional") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "uk": return SystemLanguage.Ukrainian;
                    case "pl": return SystemLanguage.Polish;
                    case "tr": return SystemLanguage.Turkish;
                    case "nl": return SystemLanguage.Dutch;
                    case "sv": return SystemLanguage.Swedish;
                    case "cs": return SystemLanguage.Czech;
                    case "ar": return SystemLanguage.Arabic;
                    case "iv": return SystemLanguage.English;
                    default:
                        SystemLanguage l;
                        return Enum.TryParse(e.Split(' ')[0], out l) ? l : SystemLanguage.Unknown;
                }
            }
        }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            AsyncOperation op = new AsyncOperation { level = index };
            EngineLoop.operations.Add(op);
            return op;
        }
        public static void LoadLevel(int index) { LoadLevelAsync(index); }
        public static void OpenURL(string url) { Console.Out.WriteLine("Application.OpenURL " + url); }
        public static void Quit() { Console.Out.WriteLine("Application.Quit"); EngineLoop.QuitRequested = true; }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class PlayerPrefs
    {
        class Data
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, float> floats { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }
        static Data data;
        static string path;

        // not Unity API: where the prefs are kept (env SCHOOLGAME_PREFS or ./playerprefs.json); setting it reloads
        public static string FilePath
        {
            get
            {
                if (path == null)
                {
                    string env = Environment.GetEnvironmentVariable("SCHOOLGAME_PREFS");
                    path = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.json") : env;
                }
                return path;
            }
            set { path = value; Load(); }
        }

        internal static void Load()
        {
            data = null;
            try
            {
                if (File.Exists(FilePath)) data = System.Text.Json.JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath));
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
            if (data == null) data = new Data();
            if (data.ints == null) data.ints = new Dictionary<string, int>();
            if (data.floats == null) data.floats = new Dictionary<string, float>();
            if (data.strings == null) data.strings = new Dictionary<string, string>();
        }
        static Data D { get { if (data == null) Load(); return data; } }

        public static void Save()
        {
            try { File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(D)); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
        }
        static void Remove(string key) { D.ints.Remove(key); D.floats.Remove(key); D.strings.Remove(key); }
        public static void SetInt(string key, int v) { Remove(key); D.ints[key] = v; Save(); }
        public static void SetFloat(string key, float v) { Remove(key); D.floats[key] = v; Save(); }
        public static void SetString(string key, string v) { Remove(key); D.strings[key] = v ?? ""; Save(); }
        public static int GetInt(string key, int def = 0) { int v; return D.ints.TryGetValue(key, out v) ? v : def; }
        public static float GetFloat(string key, float def = 0f) { float v; return D.floats.TryGetValue(key, out v) ? v : def; }
        public static string GetString(string key, string def = "") { string v; return D.strings.TryGetValue(key, out v) ? v : def; }
        public static bool HasKey(string key) { return D.ints.ContainsKey(key) || D.floats.ContainsKey(key) || D.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { D.ints.Clear(); D.floats.Clear(); D.strings.Clear(); Save(); }
    }

    public class TextAsset : Object
    {
        byte[] data;
        public TextAsset() { data = new byte[0]; }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                string s = System.Text.Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public byte[] bytes { get { return data; } }
    }

    public static class Resources
    {
        static Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // not Unity API: the host registers prefabs built in code; built lazily, in asset mode, once
        public static void RegisterPrefab(string path, Func<GameObject> build) { builders[Norm(path)] = build; prefabs.Remove(Norm(path)); }
        internal static void Clear() { builders.Clear(); prefabs.Clear(); assets.Clear(); }
        static string Norm(string p) { return p.Replace('\\', '/').Trim('/'); }

        static GameObject Prefab(string path)
        {
            GameObject go;
            if (prefabs.TryGetValue(path, out go)) return go;
            Func<GameObject> b;
            if (!builders.TryGetValue(path, out b)) return null;
            go = EngineLoop.AsAsset(b);
            prefabs[path] = go;
            return go;
        }

        static TextAsset Text(string path)
        {
            string baseDir = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
            foreach (string ext in new[] { ".xml", ".txt", ".json", ".bytes", ".csv" })
            {
                string f = Path.Combine(baseDir, path + ext);
                if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        static Object Placeholder(string path, Type t)
        {
            string key = t.FullName + ":" + path;
            Object o;
            if (!assets.TryGetValue(key, out o))
            {
                o = (Object)Activator.CreateInstance(t, true);
                o.name = path.Substring(path.LastIndexOf('/') + 1);
                assets[key] = o;
            }
            return o;
        }

        public static Object Load(string path)
        {
            path = Norm(path);
            Object o = Prefab(path);
            if (o == null) o = Text(path);
            if (o != null) return o;
            string p = path.ToLowerInvariant();
            if (p.StartsWith("voices/") || p.StartsWith("sounds/") || p.StartsWith("music/") || p.StartsWith("audio/")) return Placeholder(path, typeof(AudioClip));
            if (p.Contains("material")) return Placeholder(path, typeof(Material));
            if (p.Contains("icon") || p.Contains("portrait") || p.Contains("texture")) return Placeholder(path, typeof(Texture2D));
            return null;
        }
        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            if (type == typeof(GameObject) || type == typeof(Object)) return type == typeof(Object) ? Load(path) : Prefab(path);
            if (type == typeof(TextAsset)) return Text(path);
            if (typeof(Component).IsAssignableFrom(type)) { GameObject g = Prefab(path); return g == null ? null : g.GetComponent(type); }
            return Placeholder(path, type == typeof(Texture) ? typeof(Texture2D) : type);
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static T[] LoadAll<T>(string folder) where T : Object
        {
            folder = Norm(folder);
            List<T> r = new List<T>();
            List<string> keys = new List<string>(builders.Keys);
            keys.Sort(StringComparer.Ordinal);
            foreach (string k in keys)
            {
                int slash = k.LastIndexOf('/');
                if ((slash < 0 ? "" : k.Substring(0, slash)) != folder) continue;
                GameObject go = Prefab(k);
                T item = typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : go as T;
                if (item != null) r.Add(item);
            }
            return r.ToArray();
        }
        public static Object[] LoadAll(string folder) { return LoadAll<GameObject>(folder); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
        public static void UnloadAsset(Object o) { }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string name) { return CustomEvent(name, null); }
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
        {
            List<string> parts = new List<string>();
            if (data != null) foreach (KeyValuePair<string, object> kv in data) parts.Add(kv.Key + "=" + kv.Value);
            Console.Out.WriteLine("[Analytics] " + name + " {" + string.Join(",", parts.ToArray()) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
