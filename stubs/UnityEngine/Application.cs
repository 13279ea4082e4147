// Part of the stand-in for the Unity engine: Application (data folders, platform, quit, logs).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Application: most members are fixed values or settable fields, the data
    /// folders are worked out on first read from a set value, then an environment variable, then a
    /// per-product folder under local application data, and quitting, log, focus and low-memory
    /// events are raised only through the stub's own engine calls.
    /// </summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string persistentPath;
        static string cachePath;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;
        public static event Action lowMemory;

        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get; set; }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static bool isBatchMode { get { return true; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string version { get; set; } = "1.0.0";
        public static string unityVersion { get { return "2017.4.40f1"; } }
        public static string identifier { get; set; } = "com.example.bookofknowledge";
        public static string bundleIdentifier { get { return identifier; } }
        public static string productName { get; set; } = "BookOfKnowledge";
        public static string companyName { get; set; } = "Example";
        public static string cloudProjectId { get { return ""; } }
        public static string buildGUID { get { return "00000000000000000000000000000000"; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; }
        public static int backgroundLoadingPriority { get; set; }
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return false; } }
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Store; } }
        public static ApplicationSandboxType sandboxType { get { return ApplicationSandboxType.NotSandboxed; } }
        public static string installerName { get { return "com.android.vending"; } }
        public static bool isShowingSplashScreen { get { return false; } }
        public static string absoluteURL { get { return ""; } }
        public static ThreadPriority backgroundLoadingPriorityLevel { get; set; }
        public static int levelCount { get { return SceneManagement.SceneManager.sceneCountInBuildSettings; } }
        public static string loadedLevelName { get { return Engine.CurrentScene; } }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            // Unity's persistentDataPath has no setter; here one exists, and the getter falls back
            // to an environment variable and then a folder of its own, creating the folder on each
            // read.
            get { return Folder(ref persistentPath, "UNITY_PERSISTENT_DATA_PATH", "persistent"); }
            set { persistentPath = value; if (value != null) Directory.CreateDirectory(value); }
        }

        public static string temporaryCachePath
        {
            get { return Folder(ref cachePath, "UNITY_TEMPORARY_CACHE_PATH", "cache"); }
            set { cachePath = value; if (value != null) Directory.CreateDirectory(value); }
        }

        static string Folder(ref string field, string variable, string leaf)
        {
            string path = field;
            if (string.IsNullOrEmpty(path)) path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName, leaf);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit() { Quit(0); }

        /// <summary>
        /// Unlike Unity, which ends the player, this only sets a quit flag, sends OnApplicationQuit
        /// and raises quitting; the process keeps running.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList())
                    if (!f()) return;
            if (Engine.IsQuitRequested) return;
            Engine.IsQuitRequested = true;
            Engine.SendToAll("OnApplicationQuit");
            quitting?.Invoke();
        }

        public static void OpenURL(string url)
        {
            Engine.LastOpenedUrl = url;
            Debug.Log("OpenURL: " + url);
        }

        public static void CancelQuit() { }
        public static void Unload() { }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return Engine.HasScene(levelName); }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return true; }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return AsyncOperation.Done(); }
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) { return false; }
        public static void ExternalCall(string functionName, params object[] args) { }
        public static string GetStackTraceLogType(LogType logType) { return "ScriptOnly"; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void RaiseFocus(bool focus) { focusChanged?.Invoke(focus); }
        internal static void RaiseLowMemory() { lowMemory?.Invoke(); }

        internal static void ResetState()
        {
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public enum ApplicationInstallMode { Unknown = 0, Store = 1, DeveloperBuild = 2, Adhoc = 3, Enterprise = 4, Editor = 5 }
    public enum ApplicationSandboxType { Unknown = 0, NotSandboxed = 1, Sandboxed = 2, SandboxBroken = 3 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
}
