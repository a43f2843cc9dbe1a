// Stand-ins for Unity's static services: Time (whole frames of 1/30 s), Random (seeded from the settings),
// Screen and Application (from the settings), PlayerPrefs (a file in the persistent data path), SystemInfo,
// Caching, and Debug (the log goes to standard error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameSeconds = 1f / 30f;
        static double gameTime, realTime;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Every frame counts as exactly 1/30 s times timeScale whatever the wall clock does,
        /// unlike Unity, which measures the real frame.
        /// </summary>
        public static float deltaTime => FrameSeconds * timeScale;
        public static float unscaledDeltaTime => FrameSeconds;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)gameTime;
        public static float unscaledTime => (float)realTime;
        public static float timeSinceLevelLoad => (float)gameTime;
        public static float realtimeSinceStartup => (float)realTime;
        public static int frameCount { get; private set; }
        internal static void Advance() { gameTime += deltaTime; realTime += FrameSeconds; frameCount++; }
        internal static void Reset() { gameTime = realTime = 0; frameCount = 0; timeScale = 1; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random(Settings.GetInt("seed", 1));
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// max is never returned, since NextDouble stays below 1, unlike Unity, where the float
        /// version includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
        public static Vector2 insideUnitCircle
        {
            get { double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); }
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        static ScreenOrientation? orientationValue;
        public static int width => Landscape ? Math.Max(W, H) : Math.Min(W, H);
        public static int height => Landscape ? Math.Min(W, H) : Math.Max(W, H);
        static int W => Settings.GetInt("screen_width", 720);
        static int H => Settings.GetInt("screen_height", 1280);
        static bool Landscape => orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight;
        public static float dpi => 320f;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static ScreenOrientation orientation
        {
            get => orientationValue != null && orientationValue != ScreenOrientation.AutoRotation ? orientationValue.Value
                : Enum.TryParse(Settings.Get("orientation", "Portrait"), true, out ScreenOrientation o) ? o : ScreenOrientation.Portrait;
            set => orientationValue = value;
        }
        public static int sleepTimeout { get; set; } = -2;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool fullScreen { get; set; } = true;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { string p = Path.GetFullPath(Settings.Get("data_path", "data")); Directory.CreateDirectory(p); return p; }
        }
        /// <summary>
        /// All these paths name the one data folder, while Unity gives separate cache, data and
        /// streaming-assets folders.
        /// </summary>
        public static string temporaryCachePath => persistentDataPath;
        public static string dataPath => persistentDataPath;
        public static string streamingAssetsPath => persistentDataPath;
        public static SystemLanguage systemLanguage => Enum.TryParse(Settings.Get("language", "Russian"), true, out SystemLanguage l) ? l : SystemLanguage.Unknown;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;
        public static string version => Settings.Get("app_version", "1.0");
        public static string unityVersion => "5.6.0f3";
        public static string identifier => Settings.Get("bundle_id", "com.example.game");
        public static string bundleIdentifier => identifier;
        public static string productName => "game";
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static int targetFrameRate { get; set; } = 30;
        public static NetworkReachability internetReachability =>
            Settings.GetBool("network", true) ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        /// <summary>A device would open the address; the stand-in prints it.</summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[open url] " + url);
        public static void Quit() { Engine.QuitRequested = true; Console.Out.WriteLine("[quit]"); }
    }

    /// <summary>Kept as JSON in prefs.json in the persistent data path.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string file;
        static Dictionary<string, object> Prefs
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "prefs.json");
                if (prefs == null || f != file)
                {
                    file = f;
                    prefs = File.Exists(f) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(f)) : new Dictionary<string, object>();
                }
                return prefs;
            }
        }
        static void Write() => File.WriteAllText(file, JsonConvert.SerializeObject(prefs, Formatting.Indented));
        /// <summary>
        /// Each change writes the file at once, while Unity keeps changes in memory until Save or a
        /// normal quit.
        /// </summary>
        public static void SetString(string key, string value) { Prefs[key] = value; Write(); }
        public static void SetInt(string key, int value) { Prefs[key] = (long)value; Write(); }
        public static void SetFloat(string key, float value) { Prefs[key] = (double)value; Write(); }
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs.TryGetValue(key, out object v) && (v is double || v is long) ? Convert.ToSingle(v) : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { Prefs.Remove(key); Write(); }
        public static void DeleteAll() { Prefs.Clear(); Write(); }
        public static void Save() => Write();
        /// <summary>Forgets what it read (a new start, or a test with another data folder).</summary>
        public static void Reload() { prefs = null; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Settings.Get("device_id", "standin-device-0001");
        public static string deviceModel => Settings.Get("device_model", "StandIn Phone");
        public static string deviceName => deviceModel;
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => Settings.Get("operating_system", "Android OS 9 / API-28");
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static int processorCount => Environment.ProcessorCount;
    }

    /// <summary>The asset-bundle cache: the stand-in caches nothing.</summary>
    public static class Caching
    {
        public static bool ClearCache() => true;
        public static bool CleanCache() => true;
        public static bool IsVersionCached(string url, int version) => false;
        public static bool IsVersionCached(string url, Hash128 hash) => false;
        public static bool ready => true;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild => Settings.GetBool("debug_build", false);
        public static bool developerConsoleVisible { get; set; }
        static void Write(string kind, object message) => Console.Error.WriteLine(kind + message);
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception e) => Write("Exception: ", e);
        public static void LogException(Exception e, Object context) => Write("Exception: ", e);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void Break() { }
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
    }
}
