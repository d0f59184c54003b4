// Stand-in for the Unity engine (UnityEngine): Time, Debug, Input, Event, Screen, Application, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, realtimeSinceStartup, timeScale = 1f;
        public static int frameCount;
        internal static void ResetAll() { deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
        /// <summary>
        /// Does nothing here; Unity draws the ray in the Scene view for the given duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static List<Event> events = new List<Event>();

        // not Unity API: the host feeds keys (mouse buttons are KeyCode.Mouse0..2)
        public static void Press(KeyCode k)
        {
            held.Add(k); down.Add(k);
            if (k < KeyCode.Mouse0) events.Add(new Event { type = EventType.KeyDown, keyCode = k, shift = Shift });
        }
        public static void Release(KeyCode k)
        {
            held.Remove(k); up.Add(k);
            if (k < KeyCode.Mouse0) events.Add(new Event { type = EventType.KeyUp, keyCode = k, shift = Shift });
        }

        internal static bool Shift { get { return held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift); } }
        internal static List<Event> TakeEvents() { List<Event> r = events; events = new List<Event>(); return r; }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void ResetAll() { held.Clear(); down.Clear(); up.Clear(); events.Clear(); }

        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool GetMouseButtonUp(int b) { return up.Contains(KeyCode.Mouse0 + b); }
        /// <summary>
        /// Gives 0 for every name, unlike Unity, which returns the named axis from the Input
        /// Manager settings and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string name) { return 0f; }
    }

    public enum EventType { KeyDown = 4, KeyUp = 5, Repaint = 7 }

    // Event.current is set only while OnGUI runs: one Repaint event a frame, plus one per key pressed or released
    public class Event
    {
        public static Event current;
        public EventType type;
        public KeyCode keyCode;
        public bool shift;
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, unlike Unity, which reports the current window or screen size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class RenderSettings { public static float ambientIntensity = 1f; }

    public class AsyncOperation
    {
        internal int level = -1, frames;
        public bool isDone;
        public float progress;
        internal void Tick()
        {
            if (isDone) return;
            progress = 0.9f;
            if (++frames < 2) return;
            if (level >= 0) EngineLoop.LoadScene(level);
            progress = 1f;
            isDone = true;
        }
    }

    public static class Application
    {
        public static int loadedLevel;
        // the stand-in runs the Android build
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always true here, and the platform is always Android, where Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static bool isMobilePlatform { get { return true; } }
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage l;
                return Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out l) ? l : SystemLanguage.Unknown;
            }
        }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            AsyncOperation op = new AsyncOperation { level = index };
            EngineLoop.operations.Add(op);
            return op;
        }
        /// <summary>
        /// Only prints the link; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("Application.OpenURL " + url); }
        /// <summary>
        /// Prints and sets a flag for the host loop, where Unity ends the running player and
        /// ignores the call in the Editor.
        /// </summary>
        public static void Quit() { Console.Out.WriteLine("Application.Quit"); EngineLoop.QuitRequested = true; }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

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

        // not Unity API: the JSON file the prefs live in (env SCHOOLGAME_PREFS, else ./playerprefs.json); setting it reloads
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
            try { if (File.Exists(FilePath)) data = System.Text.Json.JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
            if (data == null) data = new Data();
            if (data.ints == null) data.ints = new Dictionary<string, int>();
            if (data.floats == null) data.floats = new Dictionary<string, float>();
            if (data.strings == null) data.strings = new Dictionary<string, string>();
        }
        static Data D { get { if (data == null) Load(); return data; } }

        // every change is written at once, so progress survives any exit
        public static void Save()
        {
            try { File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(D)); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
        }
        static void Remove(string key) { D.ints.Remove(key); D.floats.Remove(key); D.strings.Remove(key); }
        /// <summary>
        /// Each setter writes the file at once, where Unity keeps changes in memory until
        /// PlayerPrefs.Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int v) { Remove(key); D.ints[key] = v; Save(); }
        public static void SetFloat(string key, float v) { Remove(key); D.floats[key] = v; Save(); }
        public static void SetString(string key, string v) { Remove(key); D.strings[key] = v ?? ""; Save(); }
        public static int GetInt(string key, int def = 0) { int v; return D.ints.TryGetValue(key, out v) ? v : def; }
        public static float GetFloat(string key, float def = 0f) { float v; return D.floats.TryGetValue(key, out v) ? v : def; }
        public static string GetString(string key, string def = "") { string v; return D.strings.TryGetValue(key, out v) ? v : def; }
        public static bool HasKey(string key) { return D.ints.ContainsKey(key) || D.floats.ContainsKey(key) || D.strings.ContainsKey(key); }
    }

    public class TextAsset : Object
    {
        byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get { string s = System.Text.Encoding.UTF8.GetString(data); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; }
        }
    }

    public static class Resources
    {
        static Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // not Unity API: the host registers prefabs built in code; each is built lazily, once, in asset mode
        public static void RegisterPrefab(string path, Func<GameObject> build) { path = Norm(path); builders[path] = build; prefabs.Remove(path); }
        internal static void Clear() { builders.Clear(); prefabs.Clear(); assets.Clear(); }
        static string Norm(string p) { return p.Replace('\\', '/').Trim('/'); }

        static GameObject Prefab(string path)
        {
            GameObject go;
            Func<GameObject> b;
            if (prefabs.TryGetValue(path, out go)) return go;
            if (!builders.TryGetValue(path, out b)) return null;
            return prefabs[path] = EngineLoop.AsAsset(b);
        }

        // <AppContext.BaseDirectory>/Assets/Resources/<path>.xml|txt|json|bytes
        static TextAsset Text(string path)
        {
            foreach (string ext in new[] { ".xml", ".txt", ".json", ".bytes" })
            {
                string f = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ext);
                if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        // a blank asset named after the path, the same one each time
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

        // untyped: a registered prefab, a text file, or a placeholder guessed from the folder (sounds, materials, icons)
        public static Object Load(string path)
        {
            path = Norm(path);
            Object o = Prefab(path) ?? (Object)Text(path);
            if (o != null) return o;
            // When no prefab or text file matches, a blank clip, material or texture is made from
            // the path, whereas Unity returns null when no asset exists at the path.
            string p = path.ToLowerInvariant();
            if (p.StartsWith("voices/") || p.StartsWith("sounds/") || p.StartsWith("music/")) return Placeholder(path, typeof(AudioClip));
            if (p.Contains("material")) return Placeholder(path, typeof(Material));
            if (p.Contains("icon") || p.Contains("portrait") || p.Contains("texture")) return Placeholder(path, typeof(Texture2D));
            return null;
        }
        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            if (type == typeof(Object)) return Load(path);
            if (type == typeof(GameObject)) return Prefab(path);
            if (type == typeof(TextAsset)) return Text(path);
            if (typeof(Component).IsAssignableFrom(type)) { GameObject g = Prefab(path); return g == null ? null : g.GetComponent(type); }
            // Any other type also gives a blank placeholder instead of the null Unity returns for
            // a missing asset.
            return Placeholder(path, type == typeof(Texture) ? typeof(Texture2D) : type);
        }
        // registered prefabs directly inside the folder, by path order
        public static T[] LoadAll<T>(string folder) where T : Object
        {
            // Returns only registered prefabs; Unity also returns other assets of the type stored
            // in the folder, such as text files.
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
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
        {
            List<string> parts = new List<string>();
            if (data != null) foreach (KeyValuePair<string, object> kv in data) parts.Add(kv.Key + "=" + kv.Value);
            Console.Out.WriteLine("[Analytics] " + name + " {" + string.Join(",", parts) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
