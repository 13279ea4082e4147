// Part of the stand-in for the Unity engine: immediate-mode GUI. The engine calls OnGUI once a frame after LateUpdate;
// buttons, labels, toggles and text fields record what they draw (GUIDisplay, the host's display), and a button or
// toggle the host taps returns pressed on the next OnGUI. Layout, styles and the other controls draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's IMGUI types. Styles, content and the skin only hold plain values. The GUI
    /// and GUILayout controls that take text pass it to GUIDisplay.Draw, which numbers controls
    /// with the same text per owning behaviour so that a queued tap can be matched and reported as
    /// a press. Image controls, sliders, toolbars, windows and layout groups either draw nothing or
    /// give back the value they were passed.
    /// </summary>
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            font = other.font;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            hover = new GUIStyleState { textColor = other.hover.textColor, background = other.hover.background };
            active = new GUIStyleState { textColor = other.active.textColor, background = other.active.background };
        }

        public static GUIStyle none { get { return new GUIStyle(); } }
        public string name { get; set; } = "";
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public bool stretchWidth { get; set; }
        public bool stretchHeight { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public Font font { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset border { get; set; } = new RectOffset();
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public float lineHeight { get { return fontSize > 0 ? fontSize : 16; } }
        /// <summary>
        /// Width is estimated as character count times line height times 0.55 (10 characters at
        /// font size 0: 10 × 16 × 0.55 = 88), where Unity measures the glyphs of the style's font.
        /// </summary>
        public Vector2 CalcSize(GUIContent content) { return new Vector2((content?.text?.Length ?? 0) * lineHeight * 0.55f, lineHeight); }
        public float CalcHeight(GUIContent content, float width) { return lineHeight; }
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
    }

    public class GUIContent
    {
        public static GUIContent none { get { return new GUIContent(); } }
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
    }

    public sealed class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
        public GUIStyle verticalSlider { get; set; } = new GUIStyle { name = "verticalslider" };
        public GUIStyle verticalSliderThumb { get; set; } = new GUIStyle { name = "verticalsliderthumb" };
        public GUIStyle scrollView { get; set; } = new GUIStyle { name = "scrollview" };
        /// <summary>
        /// Any name gives a new style carrying that name, unlike Unity, which looks the name up
        /// among the skin's styles.
        /// </summary>
        public GUIStyle GetStyle(string styleName) { return new GUIStyle { name = styleName }; }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        static GUISkin skinValue;
        public static GUISkin skin { get { return skinValue ?? (skinValue = ScriptableObject.CreateInstance<GUISkin>()); } set { skinValue = value; } }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static string tooltip { get; set; } = "";

        public static void Label(Rect position, string text) { GUIDisplay.Draw(text); }
        public static void Label(Rect position, string text, GUIStyle style) { GUIDisplay.Draw(text); }
        public static void Label(Rect position, GUIContent content) { GUIDisplay.Draw(content?.text); }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static bool Button(Rect position, string text) { return GUIDisplay.Draw(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return GUIDisplay.Draw(text); }
        public static bool Button(Rect position, GUIContent content) { return GUIDisplay.Draw(content?.text); }
        /// <summary>
        /// An image button is never recorded and never reports a click here; Unity draws it and
        /// returns true when it is clicked.
        /// </summary>
        public static bool Button(Rect position, Texture image) { return false; }
        public static bool RepeatButton(Rect position, string text) { return false; }
        public static bool Toggle(Rect position, bool value, string text) { return GUIDisplay.Draw(text, value) != value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return GUIDisplay.Draw(text, value) != value; }
        /// <summary>
        /// Text fields and areas give back the text they were passed, so typed edits never reach
        /// the caller, unlike Unity, which returns the edited string.
        /// </summary>
        public static string TextField(Rect position, string text) { GUIDisplay.Draw(text); return text; }
        public static string TextField(Rect position, string text, int maxLength) { GUIDisplay.Draw(text); return text; }
        public static string TextField(Rect position, string text, GUIStyle style) { GUIDisplay.Draw(text); return text; }
        public static string TextArea(Rect position, string text) { GUIDisplay.Draw(text); return text; }
        public static string TextArea(Rect position, string text, GUIStyle style) { GUIDisplay.Draw(text); return text; }
        public static string PasswordField(Rect position, string password, char maskChar) { return password; }
        /// <summary>
        /// Sliders return the value unchanged, where Unity returns the value the user dragged to.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
        public static int Toolbar(Rect position, int selected, string[] texts) { return selected; }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return selected; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        /// <summary>
        /// The window function is never called, so nothing inside the window runs; Unity calls it
        /// to draw the window's contents.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
        public static void DragWindow() { }
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }
        /// <summary>
        /// Always empty here, unlike Unity, which returns the name given by SetNextControlName to
        /// the control that has keyboard focus.
        /// </summary>
        public static string GetNameOfFocusedControl() { return ""; }
        public delegate void WindowFunction(int id);
    }

    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

        public static void Label(string text, params GUILayoutOption[] options) { GUIDisplay.Draw(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUIDisplay.Draw(text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUIDisplay.Draw(content?.text); }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUIDisplay.Draw(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUIDisplay.Draw(text); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUIDisplay.Draw(content?.text); }
        public static bool RepeatButton(string text, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUIDisplay.Draw(text, value) != value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUIDisplay.Draw(text, value) != value; }
        public static string TextField(string text, params GUILayoutOption[] options) { GUIDisplay.Draw(text); return text; }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { GUIDisplay.Draw(text); return text; }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { GUIDisplay.Draw(text); return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { GUIDisplay.Draw(text); return text; }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { GUIDisplay.Draw(text); return text; }
        public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) { return password; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static float VerticalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        public static string systemCopyBuffer { get; set; } = "";
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint; }
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return screenPoint; }
        /// <summary>
        /// Does nothing, so the caller's OnGUI carries on; Unity throws an exception to leave the
        /// GUI pass at once.
        /// </summary>
        public static void ExitGUI() { }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15, ContextClick = 16 }
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public sealed class Event
    {
        public static Event current { get; set; } = new Event();
        public EventType type { get; set; } = EventType.Layout;
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public EventModifiers modifiers { get; set; }
        public string commandName { get; set; } = "";
        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
        public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
        public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
        public void Use() { type = EventType.Used; }
        /// <summary>
        /// The key string is ignored and only the event type is set, unlike Unity, which parses it
        /// into a key code and modifiers.
        /// </summary>
        public static Event KeyboardEvent(string key) { return new Event { type = EventType.KeyDown }; }
    }

    // the host's side of IMGUI: what the last OnGUI pass drew, and the taps the next pass answers
    public static class GUIDisplay
    {
        public sealed class Control
        {
            public Behaviour owner;
            public string text;
            public int nth;     // the n-th control of this text its owner drew
            public bool? on;    // a toggle's value
        }

        public static readonly List<Control> Drawn = new List<Control>();
        static readonly List<Control> taps = new List<Control>();
        internal static Behaviour owner;

        // a tap on a drawn control: on the next OnGUI a button returns pressed, a toggle its other value
        public static void Tap(Control control) { taps.Add(control); }

        internal static void BeginPass() { Drawn.Clear(); }
        internal static void EndPass() { taps.Clear(); }

        // records a control; true when it is tapped
        internal static bool Draw(string text, bool? on = null)
        {
            var c = new Control { owner = owner, text = text ?? "", on = on };
            c.nth = 1 + Drawn.Count(d => d.owner == owner && d.text == c.text);
            Drawn.Add(c);
            var tapped = taps.RemoveAll(t => t.owner == owner && t.text == c.text && t.nth == c.nth) > 0;
            if (on != null) c.on = on != tapped;  // a toggle shows the value it returns
            return tapped;
        }
    }
}
