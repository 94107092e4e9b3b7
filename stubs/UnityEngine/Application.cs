// Stand-in for the Unity engine: Application, Screen, Input, PlayerPrefs, Debug and the enums and
// attributes the game uses. Settings come from the environment (GAME_DATA_DIR, LANG, SCREEN_SIZE).
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese, ChineseSimplified, ChineseTraditional, English, Japanese, Korean
    }

    public enum RuntimePlatform
    {
        WindowsEditor, Android
    }

    public enum KeyCode
    {
        Escape, D, F, Q, S, W
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".magnetism");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                if (lang.StartsWith("zh_TW") || lang.StartsWith("zh_HK")) return SystemLanguage.ChineseTraditional;
                if (lang.StartsWith("zh")) return SystemLanguage.ChineseSimplified;
                if (lang.StartsWith("ko")) return SystemLanguage.Korean;
                if (lang.StartsWith("ja")) return SystemLanguage.Japanese;
                return SystemLanguage.English;
            }
        }

        /// <summary>
        /// These are fixed values, where Unity reads the version, product name and bundle
        /// identifier from the build's player settings.
        /// </summary>
        public static string version { get { return "1.0.0"; } }
        public static string productName { get { return "Magnetism"; } }
        public static string bundleIdentifier { get { return "com.taldebex.mrq"; } }
        /// <summary>
        /// This is always Android, even when run on a desktop, where Unity reports the platform
        /// that is actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static void Quit()
        {
            Host.Quit();
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        /// <summary>The device's screen in pixels: SCREEN_SIZE such as "750x1334", else 640x1136.</summary>
        static int[] Size()
        {
            string[] size = (Environment.GetEnvironmentVariable("SCREEN_SIZE") ?? "640x1136").Split('x');
            return new[] { int.Parse(size[0]), int.Parse(size[1]) };
        }

        public static int width { get { return Size()[0]; } }
        public static int height { get { return Size()[1]; } }
        /// <summary>
        /// The value is only stored and nothing here reads it, whereas Unity uses it to keep the
        /// device screen from dimming.
        /// </summary>
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// The refresh rate is a fixed 60, where Unity reports the display's own rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        internal static void Press(KeyCode key) { down.Add(key); }
        internal static void EndFrame() { down.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    /// <summary>Kept as one JSON file in the data folder, written on each change.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path)
                        ? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonMapper.ToJson(values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
    }

    /// <summary>The engine's log: each line printed as it comes.</summary>
    public static class Debug
    {
        public static event Action<string> Logged;

        static void Write(string kind, object message)
        {
            string line = kind + message;
            Console.Out.WriteLine(line);
            Logged?.Invoke(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type RequiredType;
        public RequireComponent(Type type) { RequiredType = type; }
    }

    /// <summary>There is no renderer: gizmos and the immediate-mode GUI draw nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        /// <summary>
        /// This always returns false, so code behind an immediate-mode button never runs here,
        /// where Unity returns true in the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
    }
}
