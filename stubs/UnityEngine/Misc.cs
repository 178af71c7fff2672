// Stand-in for the Unity engine (UnityEngine): Time, Debug, PlayerPrefs, Resources, Application, Screen, settings, attributes, JsonUtility. Not the real engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, unscaledNow, fixedNow;
        internal static float frameDelta = 0.02f;
        internal static bool inFixed;

        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        /// <summary>
        /// Not smoothed in this stub; it is the same raw frame delta, unlike Unity's smoothed
        /// value.
        /// </summary>
        public static float smoothDeltaTime => frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float unscaledDeltaTime { get; internal set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            now = unscaledNow = fixedNow = 0;
            frameDelta = unscaledDeltaTime = fixedDeltaTime = 0.02f;
            timeScale = 1;
            frameCount = 0;
            inFixed = false;
        }
    }

    // Kept in Host.Logs (and exceptions in Host.Exceptions) for the host to show.
    public static class Debug
    {
        public static void Log(object message) => Host.Logs.Add("Log: " + message);
        public static void LogError(object message) => Host.Logs.Add("Error: " + message);
        public static void LogException(Exception exception)
        {
            Host.Exceptions.Add(exception);
            Host.Logs.Add("Exception: " + exception);
        }
        /// <summary>
        /// Draws nothing here, whereas Unity shows the ray in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
    }

    // Kept in one file in the program's folder ("type key value" a line), read at first use and written on each change.
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, object> prefs;
        static Dictionary<string, object> Prefs => prefs ??= Read();
        static Dictionary<string, object> Read()
        {
            var d = new Dictionary<string, object>();
            if (File.Exists(file))
                foreach (var w in File.ReadAllLines(file).Select(l => l.Split(' ', 3)))
                    d[w[1]] = w[0] == "int" ? int.Parse(w[2]) : w[0] == "float" ? float.Parse(w[2], CultureInfo.InvariantCulture) : w[2];
            return d;
        }
        static void Set(string key, object value)
        {
            Prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => (p.Value is int ? "int " : p.Value is float ? "float " : "string ") + p.Key + " " + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }
        /// <summary>Host side: forgets what is in memory, so the next use reads the file again, as a new start does.</summary>
        public static void Reload() => prefs = null;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static void DeleteAll() { prefs = new Dictionary<string, object>(); File.Delete(file); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
        /// <summary>Host side: makes an asset loadable by its path.</summary>
        public static void Register(string path, Object asset) => registry[path] = asset;
        public static Object Load(string path) => registry.TryGetValue(path, out var o) ? o : null;
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public struct Resolution
    {
        public int width, height;
        /// <summary>
        /// Gives "1920 by 1080", while Unity's text uses "x" and adds the refresh rate.
        /// </summary>
        public override string ToString() => width + " by " + height;
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static bool fullScreen { get; set; }
        /// <summary>Host-settable.</summary>
        public static Resolution[] resolutions { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>
        /// The new size and mode apply at once here; Unity applies a resolution switch only after
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
        static Screen() => Reset();
        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
            resolutions = new[] { R(1280, 720), R(1600, 900), R(1920, 1080) };
        }
        static Resolution R(int w, int h) => new Resolution { width = w, height = h };
    }

    public static class QualitySettings
    {
        static int level = 5;
        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Math.Clamp(index, 0, names.Length - 1);
        internal static void Reset() { level = 5; vSyncCount = 1; }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogDensity;
        public static Color ambientLight;
        public static UnityEngine.Rendering.AmbientMode ambientMode;
        static RenderSettings() => Reset();
        internal static void Reset()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1);
            fogDensity = 0.01f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
            ambientMode = default;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json with IncludeFields fills public fields and public settable properties,
        /// but not private fields marked SerializeField, while Unity's JsonUtility fills no
        /// properties and does fill such private fields.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, plain);
    }

    // Attributes the scripts carry; they only mark members.
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { }
    // Honoured by AddComponent: the named components are added first when missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
