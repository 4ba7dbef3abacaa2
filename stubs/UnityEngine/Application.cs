// Stand-in for the game engine's Application, Time and PlayerPrefs. Paths lie under one folder
// that the host sets (environment ENGINE_DATA_ROOT, else ./EngineData); the platform and version
// are set by the host; Quit ends the frame loop; PlayerPrefs are kept in a JSON file under
// persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor,
        WebGLPlayer, LinuxServer, WindowsServer, OSXServer
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        private static string root;

        /// <summary>Stand-in: the folder that holds dataPath, persistentDataPath and the cache.</summary>
        public static string RootFolder
        {
            get
            {
                if (root == null)
                    RootFolder = Environment.GetEnvironmentVariable("ENGINE_DATA_ROOT") ?? Path.Combine(Directory.GetCurrentDirectory(), "EngineData");
                return root;
            }
            set
            {
                root = Path.GetFullPath(value);
                foreach (string p in new[] { dataPath, persistentDataPath, temporaryCachePath })
                    Directory.CreateDirectory(p);
                PlayerPrefs.Reload();
            }
        }

        public static string dataPath => Path.Combine(RootFolder, "Data");
        public static string persistentDataPath => Path.Combine(RootFolder, "Persistent");
        public static string temporaryCachePath => Path.Combine(RootFolder, "Cache");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>The host sets the platform of the build it stands in for.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        /// <summary>
        /// Batch mode, version, product and company names and the absolute URL can be set here, as
        /// can the platform above, so the host can choose them; in Unity all of these are
        /// read-only.
        /// </summary>
        public static bool isBatchMode { get; set; }
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "i4MEETING";
        public static string companyName { get; set; } = "RENDABEX";
        public static string absoluteURL { get; set; } = "";
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isFocused { get; set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action<string, string, LogType> logMessageReceivedThreaded;
        public static event Action quitting;

        /// <summary>Stand-in: the links handed to the operating system, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>Stand-in: set by Quit; the host's frame loop ends when it is set.</summary>
        public static bool QuitRequested { get; internal set; }
        public static int ExitCode { get; private set; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            if (EngineLoop.IsMainThread)
                logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (QuitRequested)
                return;
            QuitRequested = true;
            ExitCode = exitCode;
            quitting?.Invoke();
            EngineLoop.ApplicationQuitting();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Only records and logs the link, and nothing is opened; Unity hands it to the system's
        /// browser or handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            lock (OpenedURLs)
                OpenedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>Stand-in: clears what a previous run left (quit flag, opened links).</summary>
        internal static void ResetRun()
        {
            QuitRequested = false;
            ExitCode = 0;
            lock (OpenedURLs)
                OpenedURLs.Clear();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Follows time here; in Unity it is the time of the latest fixed step, which lags behind
        /// time.
        /// </summary>
        public static float fixedTime => time;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Equals time here, so it does not start again when a scene loads, as it does in Unity.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static float realtimeSinceStartup => (float)EngineLoop.Clock.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => EngineLoop.Clock.Elapsed.TotalSeconds;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// The raw deltaTime here; Unity gives a smoothed value.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
    }

    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static Dictionary<string, JsonElement> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    Reload();
                return values;
            }
        }

        internal static void Reload()
        {
            lock (gate)
            {
                values = new Dictionary<string, JsonElement>();
                string file = FilePath;
                if (File.Exists(file))
                    values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) ?? values;
            }
        }

        private static void Set(string key, object value)
        {
            lock (gate)
                Values[key] = JsonSerializer.SerializeToElement(value);
        }

        public static void SetInt(string key, int value) => Set(key, value);
        /// <summary>A float is kept as a one-element array, so that it stays apart from an int.</summary>
        public static void SetFloat(string key, float value) => Set(key, new[] { value });
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate)
                return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue)
        {
            lock (gate)
                return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Array ? e[0].GetSingle() : defaultValue;
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
                return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (gate)
                return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
                Values.Remove(key);
        }

        public static void DeleteAll()
        {
            lock (gate)
                Values.Clear();
        }

        public static void Save()
        {
            lock (gate)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            }
        }
    }
}
