// Stands in for the Unity engine: Application, Screen, SystemInfo, PlayerPrefs, Debug and their enums (a desktop editor).
//
// Settings (environment variables, read each time they are used):
//   GAME_HOME       the folder that holds the game's data: persistentDataPath = GAME_HOME/PersistentData,
//                   temporaryCachePath = GAME_HOME/TemporaryCache, dataPath = GAME_HOME/Assets
//                   (default: the current directory)
//   GAME_RESOURCES  the Resources folder Resources.Load reads (default: GAME_HOME/Resources)
//   GAME_SCREEN     screen size as WIDTHxHEIGHT (default 1024x768); GAME_DPI the screen dpi (default 96)
//   GAME_DEVICE_ID  SystemInfo.deviceUniqueIdentifier (default: an id generated once and kept in
//                   persistentDataPath/device_id)
//   GAME_LANGUAGE   Application.systemLanguage, a SystemLanguage name (default English)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback sRegistered;
        internal static bool quitRequested;

        public static event LogCallback logMessageReceived;

        internal static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        internal static string Home
        {
            get { return Setting("GAME_HOME", Directory.GetCurrentDirectory()); }
        }

        private static string Folder(string name)
        {
            string path = Path.Combine(Home, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath { get { return Folder("PersistentData"); } }
        public static string temporaryCachePath { get { return Folder("TemporaryCache"); } }
        public static string dataPath { get { return Path.Combine(Home, "Assets"); } }

        public static bool isEditor { get { return true; } }
        public static bool isWebPlayer { get { return false; } }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    return RuntimePlatform.WindowsEditor;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    return RuntimePlatform.OSXEditor;
                return RuntimePlatform.LinuxEditor;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage l;
                // Unity reports the system's language; this stub parses GAME_LANGUAGE
                // case-sensitively, so english gives Unknown, and a number such as 3 parses to
                // that enum value.
                return Enum.TryParse(Setting("GAME_LANGUAGE", "English"), out l) ? l : SystemLanguage.Unknown;
            }
        }

        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>Nothing opens a browser here; the URL is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Marks the request; the host reads it from PlayerLoop.QuitRequested.</summary>
        public static void Quit()
        {
            quitRequested = true;
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            sRegistered = handler;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            System.Console.Error.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            LogCallback h = sRegistered;
            if (h != null)
                h(condition, stackTrace, type);
            h = logMessageReceived;
            if (h != null)
                h(condition, stackTrace, type);
        }
    }

    public sealed class Screen
    {
        private static int Size(int index, int fallback)
        {
            string[] parts = Application.Setting("GAME_SCREEN", "").Split('x');
            int v;
            return parts.Length == 2 && int.TryParse(parts[index], out v) ? v : fallback;
        }

        public static int width { get { return Size(0, 1024); } }
        public static int height { get { return Size(1, 768); } }

        public static float dpi
        {
            get
            {
                float v;
                return float.TryParse(Application.Setting("GAME_DPI", "96"), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 96f;
            }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Application.Setting("GAME_DEVICE_ID", null);
                if (id != null)
                    return id;
                string path = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(path))
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }

        public static string deviceModel { get { return "PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
    }

    /// <summary>Kept in persistentDataPath/PlayerPrefs.json: loaded on first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> sValues;
        private static string sPath;

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                // A change of GAME_HOME between calls reloads the prefs from the new folder and
                // drops values not yet saved.
                if (sValues == null || sPath != path)
                {
                    sPath = path;
                    sValues = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return sValues;
            }
        }

        // Each value is stored with its type letter: i, f or s.
        private static string Get(string key, char type)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = "s" + value; }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, 'i');
            return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, 'f');
            return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static void Save()
        {
            // Unity also writes PlayerPrefs to disk when the application quits; this stub writes
            // only here, so changes made after the last Save are lost when the process ends.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Writes to Console.Error and to the handlers registered on Application.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            // Unity logs a null message as Null and gives handlers a stack trace for plain logs
            // too; here null becomes an empty string and the trace is always empty.
            Application.Log(Convert.ToString(message, CultureInfo.InvariantCulture), "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(Convert.ToString(message, CultureInfo.InvariantCulture), Environment.StackTrace, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log(Convert.ToString(message, CultureInfo.InvariantCulture), Environment.StackTrace, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }
}
