// Part of the stand-in for the Unity engine: Random, SystemInfo, Handheld, Android bridges, Gizmos and other small statics.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// The generator always starts from seed 12345, so each run gives the same sequence until
        /// InitState is called; Unity instead seeds its generator randomly at startup.
        /// </summary>
        static System.Random rng = new System.Random(12345);

        public struct State
        {
            internal int seed;
            internal int calls;
        }

        static int seedValue = 12345;
        static int calls;

        static double Next() { calls++; return rng.NextDouble(); }

        public static int seed { get { return seedValue; } set { InitState(value); } }
        public static State state
        {
            get { return new State { seed = seedValue, calls = calls }; }
            set { InitState(value.seed); for (int i = 0; i < value.calls; i++) Next(); }
        }

        public static void InitState(int seed) { seedValue = seed; calls = 0; rng = new System.Random(seed); }
        public static float value { get { return (float)Next(); } }
        public static float Range(float min, float max) { return min + (float)Next() * (max - min); }
        public static int Range(int min, int max) { if (max <= min) return min; calls++; return rng.Next(min, max); }
        public static Vector2 insideUnitCircle { get { double a = Next() * Math.PI * 2, r = Math.Sqrt(Next()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); } }
        /// <summary>
        /// Normalizes a random point of the cube from -1 to 1, which favours directions towards the
        /// cube's corners, and gives up for a near-zero vector; Unity spreads its points evenly
        /// over the sphere.
        /// </summary>
        public static Vector3 onUnitSphere { get { Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); return v.sqrMagnitude < 1e-6f ? Vector3.up : v.normalized; } }
        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(Next(), 1.0 / 3.0); } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
        public static Quaternion rotationUniform { get { return rotation; } }
        public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) { return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f); }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            Color c = Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
            c.a = Range(alphaMin, alphaMax);
            return c;
        }
    }

    /// <summary>
    /// Every draw call has an empty body, so nothing is drawn, where Unity draws these shapes in
    /// the Scene view; color and matrix are only stored.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
    }

    /// <summary>
    /// Each value is a constant or a settable default, not read from the device, and both Supports
    /// methods return true for any format, where Unity reports the running hardware.
    /// </summary>
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceUniqueIdentifier { get; set; } = "00000000-stand-in-device-0000000000000";
        public static string deviceModel { get; set; } = "StandIn Device";
        public static string deviceName { get; set; } = "StandIn";
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static string operatingSystem { get; set; } = "Android OS 8.0.0 / API-26";
        public static OperatingSystemFamily operatingSystemFamily { get { return OperatingSystemFamily.Other; } }
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static string graphicsDeviceName { get; set; } = "StandIn GPU";
        public static string graphicsDeviceVendor { get; set; } = "StandIn";
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 3.0";
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.OpenGLES3; } }
        public static int graphicsShaderLevel { get { return 35; } }
        public static bool graphicsMultiThreaded { get { return false; } }
        public static string processorType { get; set; } = "ARMv7";
        public static int processorCount { get; set; } = 4;
        public static int processorFrequency { get; set; } = 2000;
        public static int maxTextureSize { get; set; } = 4096;
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsAccelerometer { get { return true; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsVibration { get { return true; } }
        public static bool supportsAudio { get { return true; } }
        public static int supportedRenderTargetCount { get { return 1; } }
        public static float batteryLevel { get; set; } = 1f;
        public static BatteryStatus batteryStatus { get; set; } = BatteryStatus.Full;
        public static bool SupportsTextureFormat(TextureFormat format) { return true; }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public static class Handheld
    {
        public static int VibrateCount { get; private set; }
        public static bool use32BitDisplayBuffer { get; set; } = true;
        public static void Vibrate() { VibrateCount++; }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static void SetActivityIndicatorStyle(int style) { }
        public static int GetActivityIndicatorStyle() { return 0; }
        /// <summary>
        /// Returns true without playing anything; Unity plays the movie full screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path) { return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor) { return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>
    /// No Java runtime is reached: Call and CallStatic only append "Class.method(args)" to CallLog
    /// and log it, and the generic forms and Get give default(T), so a caller expecting an object
    /// gets null; Unity invokes Java through JNI.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> CallLog = new List<string>();

        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        protected AndroidJavaObject() { }

        public string ClassName { get; protected set; }

        protected void Record(string kind, string methodName, object[] args)
        {
            string line = ClassName + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")";
            CallLog.Add(line);
            Debug.Log("[Android] " + kind + " " + line);
        }

        public void Call(string methodName, params object[] args) { Record("Call", methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record("Call", methodName, args); return default(T); }
        public void CallStatic(string methodName, params object[] args) { Record("CallStatic", methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Record("CallStatic", methodName, args); return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void SetStatic<T>(string fieldName, T val) { }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { ClassName = className; }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
    }

    public static class AndroidJNI
    {
        public static int GetVersion() { return 0; }
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static void ExceptionClear() { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; }
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static ShadowQuality shadows { get; set; }
        public static SkinQuality skinWeights { get; set; }
        public static ColorSpace activeColorSpace { get { return ColorSpace.Gamma; } }
        public static ColorSpace desiredColorSpace { get { return ColorSpace.Gamma; } }
        /// <summary>
        /// Only one level exists, GetQualityLevel gives 0 and the level setters change nothing,
        /// unlike Unity, which switches among the project's quality levels.
        /// </summary>
        public static string[] names { get { return new[] { "Default" }; } }
        public static int GetQualityLevel() { return 0; }
        public static void SetQualityLevel(int index) { }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
        public static void IncreaseLevel() { }
        public static void DecreaseLevel() { }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            if (string.IsNullOrEmpty(htmlString)) return false;
            string s = htmlString.Trim();
            var named = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
            {
                ["red"] = Color.red, ["cyan"] = Color.cyan, ["blue"] = Color.blue, ["darkblue"] = new Color(0f, 0f, 0.627f), ["lightblue"] = new Color(0.678f, 0.847f, 0.902f),
                ["purple"] = new Color(0.502f, 0f, 0.502f), ["yellow"] = new Color(1f, 1f, 0f), ["lime"] = Color.green, ["fuchsia"] = Color.magenta, ["white"] = Color.white,
                ["silver"] = new Color(0.753f, 0.753f, 0.753f), ["grey"] = new Color(0.502f, 0.502f, 0.502f), ["black"] = Color.black, ["orange"] = new Color(1f, 0.647f, 0f),
                ["brown"] = new Color(0.647f, 0.165f, 0.165f), ["maroon"] = new Color(0.502f, 0f, 0f), ["green"] = new Color(0f, 0.502f, 0f), ["olive"] = new Color(0.502f, 0.502f, 0f),
                ["navy"] = new Color(0f, 0f, 0.502f), ["teal"] = new Color(0f, 0.502f, 0.502f), ["aqua"] = Color.cyan, ["magenta"] = Color.magenta,
            };
            if (!s.StartsWith("#")) return named.TryGetValue(s, out color);
            string hex = s.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = "";
                foreach (char c in hex) expanded += new string(c, 2);
                hex = expanded;
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }

        public static string ToHtmlStringRGB(Color color) { Color32 c = color; return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b); }
        public static string ToHtmlStringRGBA(Color color) { Color32 c = color; return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a); }
    }

    public static class Caching
    {
        public static bool compressionEnabled { get; set; } = true;
        public static bool ready { get { return true; } }
        public static long spaceFree { get { return long.MaxValue; } }
        public static long spaceOccupied { get { return 0; } }
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;
        /// <summary>
        /// Nothing is cached: ClearCache reports success and IsVersionCached is false, whereas
        /// Unity checks its cache on disk.
        /// </summary>
        public static bool ClearCache() { return true; }
        public static bool ClearCache(int expiration) { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadPixelMatrix() { }
        public static void IssuePluginEvent(IntPtr callback, int eventID) { }
        public static void InvalidateState() { }
    }

    public enum TouchScreenKeyboardStatus { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }

    public class TouchScreenKeyboard
    {
        public static bool isSupported { get; set; } = false;
        public static bool hideInput { get; set; }
        public static bool visible { get { return false; } }
        public static Rect area { get { return new Rect(); } }
        public string text { get; set; } = "";
        public bool active { get; set; }
        public bool done { get { return status == TouchScreenKeyboardStatus.Done; } }
        public bool wasCanceled { get { return status == TouchScreenKeyboardStatus.Canceled; } }
        public TouchScreenKeyboardStatus status { get; set; } = TouchScreenKeyboardStatus.Visible;
        public int characterLimit { get; set; }
        public RangeInt selection { get; set; }

        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default, true, false, false, false, ""); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text, keyboardType, true, false, false, false, ""); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return Open(text, keyboardType, autocorrection, false, false, false, ""); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return Open(text, keyboardType, autocorrection, multiline, false, false, ""); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) { return Open(text, keyboardType, autocorrection, multiline, secure, false, ""); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) { return Open(text, keyboardType, autocorrection, multiline, secure, alert, ""); }
        /// <summary>
        /// Returns an active object whose status stays Visible until a caller sets it, and no
        /// keyboard appears; in Unity the platform keyboard opens and its status follows the user.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) { return new TouchScreenKeyboard { text = text ?? "", active = true }; }
    }

    public struct RangeInt
    {
        public int start;
        public int length;
        public RangeInt(int start, int length) { this.start = start; this.length = length; }
        public int end { get { return start + length; } }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
        /// <summary>
        /// All three memory queries give GC.GetTotalMemory, the managed heap size, while Unity
        /// reports its own allocator figures; GetRuntimeMemorySizeLong gives 0.
        /// </summary>
        public static long GetTotalAllocatedMemoryLong() { return GC.GetTotalMemory(false); }
        public static long GetTotalReservedMemoryLong() { return GC.GetTotalMemory(false); }
        public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }
        public static long GetRuntimeMemorySizeLong(Object o) { return 0; }
    }
}
