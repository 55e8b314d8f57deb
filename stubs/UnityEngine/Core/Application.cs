// Stand-in for the Unity engine, written from what src/ calls: screen, application, player prefs, resources and remote settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed defaults that only the host can change, unlike Unity, which
        /// reports the real screen or window size.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
        Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>The folder named by EVNOVIA_PERSISTENT_DATA_PATH, else EvnoVia under the local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("EVNOVIA_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvnoVia");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This is English unless the host sets it, unlike Unity, which reports the device's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Quit only logs and raises a flag for the host, unlike Unity, where a built player
            // closes.
            EngineHost.QuitRequested = true;
        }

        /// <summary>
        /// This only logs the URL, unlike Unity, which hands it to the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }

    /// <summary>Integer preferences, read lazily from prefs.json in persistentDataPath and written there by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_Prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static Dictionary<string, int> Prefs => s_Prefs ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteAll() => Prefs.Clear();
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        internal static void Reset() => s_Prefs = null;
    }

    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            return asset as T ?? (asset as GameObject)?.GetComponent<T>();
        }

        /// <summary>A registered asset, else a text asset from the Resources folder beside the program.</summary>
        public static Object Load(string path)
        {
            if (s_Assets.TryGetValue(path, out Object asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(file);
            string match = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(file) + ".*").FirstOrDefault() : null;
            return match == null ? null : new TextAsset(File.ReadAllBytes(match)) { name = Path.GetFileName(path) };
        }
    }

    /// <summary>Answers from the settings the host set, else from RemoteSettings.json beside the program, else the defaults.</summary>
    public static class RemoteSettings
    {
        static Dictionary<string, JsonElement> s_Settings;

        public static event Action Updated;

        static Dictionary<string, JsonElement> Settings
        {
            get
            {
                string file = Path.Combine(AppContext.BaseDirectory, "RemoteSettings.json");
                return s_Settings ??= File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Settings.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;

        public static bool GetBool(string key, bool defaultValue = false) =>
            Settings.TryGetValue(key, out JsonElement v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : defaultValue;

        internal static void Set(IDictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> pair in values) Settings[pair.Key] = JsonSerializer.SerializeToElement(pair.Value);
            Updated?.Invoke();
        }

        internal static void Reset()
        {
            s_Settings = null;
            Updated = null;
        }
    }
}
