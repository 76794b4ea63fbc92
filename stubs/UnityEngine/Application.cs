// Stand-in for the Unity engine: Application, Debug, the device facts, PlayerPrefs and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
        Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static string s_persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>
        /// Fixed at Android, unlike Unity, which reports the platform the player runs on; isEditor
        /// and systemLanguage below are fixed the same way.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static string persistentDataPath { get { Directory.CreateDirectory(s_persistentDataPath); return s_persistentDataPath; } }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }

        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it on the device.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.s_quitRequested = true;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Application.Log(Str(message), "", LogType.Log); }

        public static void Log(object message, Object context) { Log(message); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarning(object message) { Application.Log(Str(message), "", LogType.Warning); }

        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogError(object message) { Application.Log(Str(message), Environment.StackTrace, LogType.Error); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception) { Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        static string Str(object o) { return o == null ? "Null" : o.ToString(); }
    }

    public static class Screen
    {
        // A phone held in the game's landscape.
        public static int width { get { return 1920; } }

        public static int height { get { return 1080; } }

        /// <summary>
        /// Kept but has no effect here, unlike Unity, where it controls when the screen dims.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }

        public static string deviceModel { get { return "Phone"; } }

        public static string deviceName { get { return "Phone"; } }

        public static string operatingSystem { get { return "Android OS 9 / API-28"; } }

        public static int systemMemorySize { get { return 4096; } }

        public static int maxTextureSize { get { return 8192; } }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Input
    {
        /// <summary>
        /// The pointer is always at zero and no button is ever released, unlike Unity, which reads
        /// the real input.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static bool GetMouseButtonUp(int button) { return false; }
    }

    // PlayerPrefs persist as JSON in a file under persistentDataPath.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs == null)
                    s_prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return s_prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0) { object v; return Prefs.TryGetValue(key, out v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }

        public static float GetFloat(string key, float defaultValue = 0f) { object v; return Prefs.TryGetValue(key, out v) && !(v is string) ? Convert.ToSingle(v) : defaultValue; }

        public static string GetString(string key, string defaultValue = "") { object v; return Prefs.TryGetValue(key, out v) && v is string s ? s : defaultValue; }

        /// <summary>
        /// Each setter rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Prefs[key] = (long)value; Save(); }

        public static void SetFloat(string key, float value) { Prefs[key] = (double)value; Save(); }

        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }

        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }

        public static void DeleteAll() { Prefs.Clear(); Save(); }

        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs)); }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also fills public properties, which Unity's JsonUtility ignores, since it
        /// reads fields only.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
    }
}
