// Stand-in for NGUI (Tasharen Entertainment): UICamera (event dispatch; a tap is UICamera.Notify(go, "OnClick", null)) and UIEventListener.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }
    public enum ClickNotification { None, Always, BasedOnDelta }
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }
    public enum ProcessEventsIn { Update, LateUpdate }

    public class MouseOrTouch
    {
        public KeyCode key = KeyCode.None;
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public Camera pressedCam;
        public GameObject last;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public float pressTime = 0f;
        public float clickTime = 0f;
        public ClickNotification clickNotification = ClickNotification.Always;
        public bool touchBegan = true;
        public bool pressStarted = false;
        public bool dragStarted = false;
        public int ignoreDelta = 0;
        public float deltaTime { get { return Time.unscaledTime - pressTime; } }
        public bool isOverUI { get { return current != null; } }
    }

    public delegate void OnScreenResize();
    public delegate void OnCustomInput();
    public delegate void OnSchemeChange();
    public delegate void MoveDelegate(Vector2 delta);
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

    public static List<UICamera> list = new List<UICamera>();
    public static UICamera current;
    public static Camera currentCamera;
    public static ControlScheme currentScheme = ControlScheme.Touch;
    public static int currentTouchID = -100;
    public static KeyCode currentKey = KeyCode.None;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static RaycastHit lastHit;
    public static Vector2 lastEventPosition;
    public static Vector3 lastWorldPosition;
    public static GameObject fallThrough;
    public static GameObject genericEventHandler;
    public static bool ignoreAllEvents = false;
    public static bool ignoreControllerInput = false;
    public static bool isDragging = false;
    public static bool inputHasFocus = false;
    public static bool disableController = false;
    public static bool showTooltips = true;
    /// <summary>
    /// In this stub touchCount is always 0, unlike NGUI, where it counts the touches and mouse
    /// buttons currently held down.
    /// </summary>
    public static int touchCount { get { return 0; } }
    /// <summary>
    /// In this stub dragCount is always 0, unlike NGUI, where it counts the touches that are
    /// currently dragging.
    /// </summary>
    public static int dragCount { get { return 0; } }
    public static Camera mainCamera { get { return list.Count > 0 ? list[0].cachedCamera : Camera.main; } }
    public static UICamera eventHandler { get { return list.Count > 0 ? list[0] : null; } }
    public static bool isOverUI { get { return hoveredObject != null; } }
    public static GameObject controllerNavigationObject { get { return selectedObject; } }

    public static OnScreenResize onScreenResize;
    public static OnCustomInput onCustomInput;
    public static OnSchemeChange onSchemeChange;
    public static VoidDelegate onClick;
    public static VoidDelegate onDoubleClick;
    public static BoolDelegate onHover;
    public static BoolDelegate onPress;
    public static BoolDelegate onSelect;
    public static FloatDelegate onScroll;
    public static VectorDelegate onDrag;
    public static VoidDelegate onDragStart;
    public static ObjectDelegate onDragOver;
    public static ObjectDelegate onDragOut;
    public static VoidDelegate onDragEnd;
    public static ObjectDelegate onDrop;
    public static KeyCodeDelegate onKey;
    public static BoolDelegate onTooltip;
    public static MoveDelegate onMouseMove;

    static GameObject mHover;
    static GameObject mSelected;

    public EventType eventType = EventType.UI_3D;
    public bool eventsGoToColliders = false;
    public LayerMask eventReceiverMask = -1;
    public ProcessEventsIn processEventsIn = ProcessEventsIn.Update;
    public bool debug = false;
    public bool useMouse = true;
    public bool useTouch = true;
    public bool allowMultiTouch = true;
    public bool useKeyboard = true;
    public bool useController = true;
    public bool stickyTooltip = true;
    public float tooltipDelay = 1f;
    public bool longPressTooltip = false;
    public float mouseDragThreshold = 4f;
    public float mouseClickThreshold = 10f;
    public float touchDragThreshold = 40f;
    public float touchClickThreshold = 40f;
    public float rangeDistance = -1f;
    public string horizontalAxisName = "Horizontal";
    public string verticalAxisName = "Vertical";
    public string horizontalPanAxisName = null;
    public string verticalPanAxisName = null;
    public string scrollAxisName = "Mouse ScrollWheel";
    public bool commandClick = true;
    public KeyCode submitKey0 = KeyCode.Return;
    public KeyCode submitKey1 = KeyCode.JoystickButton0;
    public KeyCode cancelKey0 = KeyCode.Escape;
    public KeyCode cancelKey1 = KeyCode.JoystickButton1;
    public bool autoHideCursor = true;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    public static GameObject hoveredObject
    {
        get { return mHover; }
        set { if (mHover == value) return; if (mHover != null) Notify(mHover, "OnHover", false); mHover = value; if (mHover != null) Notify(mHover, "OnHover", true); }
    }

    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) { Notify(old, "OnSelect", false); onSelect?.Invoke(old, false); }
            if (mSelected != null) { Notify(mSelected, "OnSelect", true); onSelect?.Invoke(mSelected, true); }
        }
    }

    public static bool IsPressed(GameObject go) { return currentTouch != null && currentTouch.pressed == go; }
    public static bool IsHighlighted(GameObject go) { return hoveredObject == go; }

    public static UICamera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera cam in list)
        {
            Camera uc = cam.cachedCamera;
            if (uc != null && (uc.cullingMask & mask) != 0) return cam;
        }
        // When no camera renders the layer, this stub falls back to the first registered UICamera,
        // unlike NGUI, which returns null.
        return list.Count > 0 ? list[0] : null;
    }

    // Sends the NGUI event message to the object's enabled components (SendMessage-like, by reflection).
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        NGUITools.Notify(go, funcName, obj);
        if (genericEventHandler != null && genericEventHandler != go) NGUITools.Notify(genericEventHandler, funcName, obj);
    }

    // A full tap as a finger makes it: press, release, click (ignored while ignoreAllEvents). Returns false if ignored.
    public static bool Tap(GameObject go)
    {
        if (go == null || ignoreAllEvents || !go.activeInHierarchy) return false;
        currentTouchID = -1;
        currentScheme = ControlScheme.Touch;
        currentTouch = new MouseOrTouch { current = go, pressed = go, last = go, pressTime = Time.unscaledTime, clickNotification = ClickNotification.Always };
        hoveredObject = go;
        Notify(go, "OnPress", true);
        onPress?.Invoke(go, true);
        selectedObject = go;
        Notify(go, "OnPress", false);
        onPress?.Invoke(go, false);
        Notify(go, "OnClick", null);
        onClick?.Invoke(go);
        currentTouch.clickTime = Time.unscaledTime;
        currentTouch.pressed = null;
        return true;
    }

    public static void Drag(GameObject go, Vector2 delta)
    {
        if (go == null || ignoreAllEvents) return;
        isDragging = true;
        currentTouch = new MouseOrTouch { current = go, pressed = go, dragged = go, delta = delta, totalDelta = delta, dragStarted = true };
        Notify(go, "OnPress", true);
        Notify(go, "OnDragStart", null);
        Notify(go, "OnDrag", delta);
        Notify(go, "OnDragEnd", null);
        Notify(go, "OnPress", false);
        isDragging = false;
    }

    internal static void ResetStatics()
    {
        list.Clear();
        current = null; currentCamera = null; currentScheme = ControlScheme.Touch; currentTouchID = -100; currentKey = KeyCode.None;
        currentTouch = new MouseOrTouch(); lastEventPosition = Vector2.zero; lastWorldPosition = Vector3.zero;
        fallThrough = null; genericEventHandler = null; ignoreAllEvents = false; ignoreControllerInput = false; isDragging = false; inputHasFocus = false;
        onScreenResize = null; onCustomInput = null; onSchemeChange = null; onClick = null; onDoubleClick = null; onHover = null; onPress = null; onSelect = null;
        onScroll = null; onDrag = null; onDragStart = null; onDragOver = null; onDragOut = null; onDragEnd = null; onDrop = null; onKey = null; onTooltip = null; onMouseMove = null;
        mHover = null; mSelected = null;
    }

    protected virtual void Awake() { }
    /// <summary>
    /// The list stays in the order cameras were enabled, unlike NGUI, which sorts it by camera
    /// depth, so list[0] here need not be the deepest camera.
    /// </summary>
    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

    public object parameter;
    public VoidDelegate onSubmit;
    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public FloatDelegate onScroll;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragOver;
    public VoidDelegate onDragOut;
    public VoidDelegate onDragEnd;
    public ObjectDelegate onDrop;
    public KeyCodeDelegate onKey;
    public BoolDelegate onTooltip;
    public bool needsActiveCollider = true;

    bool isColliderEnabled
    {
        get
        {
            if (!needsActiveCollider) return true;
            Collider c = GetComponent<Collider>();
            if (c != null) return c.enabled;
            Collider2D b = GetComponent<Collider2D>();
            return b == null || b.enabled;
        }
    }

    void OnSubmit() { if (isColliderEnabled && onSubmit != null) onSubmit(gameObject); }
    void OnClick() { if (isColliderEnabled && onClick != null) onClick(gameObject); }
    void OnDoubleClick() { if (isColliderEnabled && onDoubleClick != null) onDoubleClick(gameObject); }
    void OnHover(bool isOver) { if (isColliderEnabled && onHover != null) onHover(gameObject, isOver); }
    void OnPress(bool isPressed) { if (isColliderEnabled && onPress != null) onPress(gameObject, isPressed); }
    void OnSelect(bool selected) { if (isColliderEnabled && onSelect != null) onSelect(gameObject, selected); }
    void OnScroll(float delta) { if (isColliderEnabled && onScroll != null) onScroll(gameObject, delta); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
    void OnDragOver() { if (isColliderEnabled && onDragOver != null) onDragOver(gameObject); }
    void OnDragOut() { if (isColliderEnabled && onDragOut != null) onDragOut(gameObject); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
    void OnDrop(GameObject go) { if (isColliderEnabled && onDrop != null) onDrop(gameObject, go); }
    void OnKey(KeyCode key) { if (isColliderEnabled && onKey != null) onKey(gameObject, key); }
    void OnTooltip(bool show) { if (isColliderEnabled && onTooltip != null) onTooltip(gameObject, show); }

    public void Clear()
    {
        onSubmit = null; onClick = null; onDoubleClick = null; onHover = null; onPress = null; onSelect = null; onScroll = null;
        onDragStart = null; onDrag = null; onDragOver = null; onDragOut = null; onDragEnd = null; onDrop = null; onKey = null; onTooltip = null;
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
