// Part of the stand-in for the Unity engine: Input, Touch, Screen (no real device; tests may set states).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }

    public struct AccelerationEvent
    {
        public Vector3 acceleration { get; set; }
        public float deltaTime { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        /// <summary>
        /// The gyroscope here gives fixed values, not sensor readings as Unity does on a device.
        /// </summary>
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 gravity { get { return new Vector3(0f, -1f, 0f); } }
        public Vector3 userAcceleration { get { return Vector3.zero; } }
        public Quaternion attitude { get { return Quaternion.identity; } }
        public float updateInterval { get; set; }
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float magneticHeading { get { return 0f; } }
        public float trueHeading { get { return 0f; } }
    }

    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
        public static readonly HashSet<string> ButtonsHeld = new HashSet<string>();
        public static readonly HashSet<string> ButtonsDown = new HashSet<string>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static readonly List<Touch> Touches = new List<Touch>();
        public static readonly bool[] MouseHeld = new bool[3];
        public static readonly bool[] MouseDown = new bool[3];
        public static readonly bool[] MouseUp = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool mousePresent { get; set; }
        public static bool touchSupported { get; set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool compensateSensors { get; set; } = true;
        public static bool imeIsSelected { get { return false; } }
        public static string compositionString { get { return ""; } }
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static Vector2 compositionCursorPos { get; set; }
        public static string inputString { get; set; } = "";
        public static Vector3 acceleration { get; set; } = new Vector3(0f, -1f, 0f);
        public static int accelerationEventCount { get { return 0; } }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Compass compass { get; } = new Compass();
        public static bool anyKey { get { return KeysHeld.Count > 0 || MouseHeld[0] || MouseHeld[1] || MouseHeld[2]; } }
        public static bool anyKeyDown { get { return KeysDown.Count > 0 || MouseDown[0] || MouseDown[1] || MouseDown[2]; } }
        public static int touchCount { get { return Touches.Count; } }
        public static Touch[] touches { get { return Touches.ToArray(); } }

        public static Touch GetTouch(int index) { return Touches[index]; }
        public static bool GetKey(KeyCode key) { return KeysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return KeysUp.Contains(key); }
        /// <summary>
        /// Key names are ignored here, and these three calls always give false, whereas Unity looks
        /// the name up and reports that key's state.
        /// </summary>
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetButton(string buttonName) { return ButtonsHeld.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return ButtonsDown.Contains(buttonName); }
        /// <summary>
        /// This always gives false here, while Unity gives true in the frame a named button is
        /// released.
        /// </summary>
        public static bool GetButtonUp(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        /// <summary>
        /// This gives the same value as GetAxis here, while Unity's GetAxis adds input smoothing
        /// that GetAxisRaw leaves out.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && MouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && MouseUp[button]; }
        public static AccelerationEvent GetAccelerationEvent(int index) { return new AccelerationEvent(); }
        public static void ResetInputAxes() { Axes.Clear(); }

        internal static void EndFrame()
        {
            KeysDown.Clear(); KeysUp.Clear(); ButtonsDown.Clear();
            for (int i = 0; i < 3; i++) MouseDown[i] = MouseUp[i] = false;
        }

        public static void ResetState()
        {
            KeysHeld.Clear(); KeysDown.Clear(); KeysUp.Clear();
            ButtonsHeld.Clear(); ButtonsDown.Clear(); Axes.Clear(); Touches.Clear();
            for (int i = 0; i < 3; i++) MouseHeld[i] = MouseDown[i] = MouseUp[i] = false;
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            inputString = "";
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public const int DefaultWidth = 720;
        public const int DefaultHeight = 1280;

        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
        public static float dpi { get; set; } = 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool showCursor { get; set; }
        public static bool lockCursor { get; set; }
        /// <summary>
        /// This is always the whole screen here, while on Unity devices with notches or rounded
        /// corners the safe area is smaller.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
        /// <summary>
        /// The preferred refresh rate is ignored here, and currentResolution always reports 60 Hz.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }

        internal static void ResetState()
        {
            width = DefaultWidth;
            height = DefaultHeight;
            dpi = 320f;
            orientation = ScreenOrientation.Portrait;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
