// Stand-in for NGUI (Tasharen Entertainment): UIPanel, UIRoot, UIScrollView, UIDragScrollView, SpringPanel, UICenterOnChild,
// UIWrapContent, UIGrid and UITable (layout of children in local positions, NGUI's grid/table math).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates NGUI's panel, root, scrolling and layout classes. Panels keep a static list sorted by
/// depth and a clip region whose size and offset give the view rectangle. A scroll view moves its
/// own transform and shifts its panel's clipOffset by the opposite amount, so the content scrolls
/// while the visible area stays put. SpringPanel eases that same move toward a target each frame
/// and refreshes the scrollbars. UICenterOnChild springs the panel to the child nearest its centre,
/// and UIWrapContent repositions items whenever the panel's clip moves. Grid and table place their
/// children in local positions, using cell sizes or measured bounds.
/// </summary>
public class UIPanel : UIRect
{
    public enum RenderQueue { Automatic, StartAt, Explicit }
    public delegate void OnGeometryUpdated();
    public delegate void OnClippingMoved(UIPanel panel);
    public delegate void OnCreateMaterial(UIWidget widget, Material mat);

    public static List<UIPanel> list = new List<UIPanel>();

    public OnGeometryUpdated onGeometryUpdated;
    public OnClippingMoved onClipMove;
    public OnCreateMaterial onCreateMaterial;
    public bool showInPanelTool = true;
    public bool generateNormals = false;
    public bool generateUV2 = false;
    public bool widgetsAreStatic = false;
    public bool cullWhileDragging = true;
    public bool alwaysOnScreen = false;
    public bool anchorOffset = false;
    public bool softBorderPadding = true;
    public RenderQueue renderQueue = RenderQueue.Automatic;
    public int startingRenderQueue = 3000;
    [NonSerialized] public List<UIWidget> widgets = new List<UIWidget>();
    [NonSerialized] public List<UIDrawCall> drawCalls = new List<UIDrawCall>();
    [NonSerialized] public Matrix4x4 worldToLocal = Matrix4x4.identity;
    [NonSerialized] public Vector4 drawCallClipRange = new Vector4(0f, 0f, 1f, 1f);

    [SerializeField] float mAlpha = 1f;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] int mDepth = 0;
    [SerializeField] int mSortingOrder = 0;
    [SerializeField] string mSortingLayerName;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    [SerializeField] bool mUseSortingOrder = false;

    public static int nextUnusedDepth { get { int highest = int.MinValue; foreach (UIPanel p in list) highest = Mathf.Max(highest, p.depth); return highest == int.MinValue ? 0 : highest + 1; } }
    public override bool canBeAnchored { get { return mClipping != UIDrawCall.Clipping.None; } }

    public override float alpha
    {
        get { return mAlpha; }
        set { float v = Mathf.Clamp01(value); if (mAlpha != v) { mAlpha = v; mChanged = true; } }
    }

    public override float CalculateFinalAlpha(int frameID)
    {
        UIRect p = parent;
        return p != null ? p.CalculateFinalAlpha(frameID) * mAlpha : mAlpha;
    }

    public int depth { get { return mDepth; } set { if (mDepth != value) { mDepth = value; list.Sort(CompareFunc); } } }
    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
    public string sortingLayerName { get { return mSortingLayerName; } set { mSortingLayerName = value; } }
    public bool useSortingOrder { get { return mUseSortingOrder; } set { mUseSortingOrder = value; } }
    public float width { get { return GetViewSize().x; } }
    public float height { get { return GetViewSize().y; } }
    /// <summary>
    /// These values are fixed here: halfPixelOffset is always false, usedForUI always true and
    /// drawCallOffset always zero. NGUI works them out from the graphics platform and the panel's
    /// camera.
    /// </summary>
    public bool halfPixelOffset { get { return false; } }
    public bool usedForUI { get { return true; } }
    public Vector3 drawCallOffset { get { return Vector3.zero; } }
    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public UIPanel parentPanel { get { Transform p = transform.parent; return p != null ? NGUITools.FindInParents<UIPanel>(p.gameObject) : null; } }
    public int clipCount { get { int count = 0; for (UIPanel p = this; p != null; p = p.parentPanel) if (p.mClipping == UIDrawCall.Clipping.SoftClip || p.mClipping == UIDrawCall.Clipping.TextureMask) ++count; return count; } }
    public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }
    public bool hasCumulativeClipping { get { return clipCount != 0; } }
    public bool clipsChildren { get { return hasCumulativeClipping; } }
    public Texture2D clipTexture { get; set; }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f || Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
            {
                mClipOffset = value;
                onClipMove?.Invoke(this);
            }
        }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set
        {
            if (mClipRange != value)
            {
                mClipRange = value;
                onClipMove?.Invoke(this);
            }
        }
    }

    public Vector4 clipRange { get { return baseClipRegion; } set { baseClipRegion = value; } }

    public Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            if (mClipping != UIDrawCall.Clipping.None) return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
            return new Vector4(0f, 0f, size.x, size.y);
        }
    }

    public override Vector3[] localCorners
    {
        get
        {
            float x0, y0, x1, y1;
            if (mClipping == UIDrawCall.Clipping.None)
            {
                Vector2 size = GetViewSize();
                x0 = -0.5f * size.x; y0 = -0.5f * size.y; x1 = x0 + size.x; y1 = y0 + size.y;
            }
            else
            {
                x0 = mClipOffset.x + mClipRange.x - 0.5f * mClipRange.z;
                y0 = mClipOffset.y + mClipRange.y - 0.5f * mClipRange.w;
                x1 = x0 + mClipRange.z;
                y1 = y0 + mClipRange.w;
            }
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    public Vector2 GetWindowSize()
    {
        UIRoot rt = root;
        Vector2 size = NGUITools.screenSize;
        if (rt != null) size *= rt.GetPixelSizeAdjustment(Mathf.RoundToInt(size.y));
        return size;
    }

    public Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        return GetWindowSize();
    }

    public static int CompareFunc(UIPanel a, UIPanel b)
    {
        if (a == b) return 0;
        if (a == null) return b == null ? 0 : -1;
        if (b == null) return 1;
        if (a.mDepth < b.mDepth) return -1;
        if (a.mDepth > b.mDepth) return 1;
        return a.GetInstanceID() < b.GetInstanceID() ? -1 : 1;
    }

    public static UIPanel Find(Transform trans) { return Find(trans, false, -1); }
    public static UIPanel Find(Transform trans, bool createIfMissing) { return Find(trans, createIfMissing, -1); }

    public static UIPanel Find(Transform trans, bool createIfMissing, int layer)
    {
        UIPanel panel = trans != null ? NGUITools.FindInParents<UIPanel>(trans.gameObject) : null;
        if (panel == null && createIfMissing) panel = NGUITools.CreateUI(trans, false, layer);
        return panel;
    }

    /// <summary>
    /// Every point and quad counts as visible in this stub. NGUI tests them against the panel's
    /// clipping region when the panel clips.
    /// </summary>
    public bool IsVisible(Vector3 a, Vector3 b, Vector3 c, Vector3 d) { return true; }
    public bool IsVisible(Vector3 worldPos) { return true; }
    /// <summary>
    /// Visibility here depends only on the widget being enabled, active and not fully transparent,
    /// with no clip-region test. NGUI checks the widget's corners against the clipping panels.
    /// </summary>
    public bool IsVisible(UIWidget w) { return w != null && w.enabled && w.gameObject.activeInHierarchy && w.finalAlpha > 0.001f; }
    public bool Affects(UIWidget w) { return w != null && w.panel == this; }
    /// <summary>
    /// No draw calls are built in this stub: RebuildAllDrawCalls and FillAllDrawCalls do nothing,
    /// FindDrawCall gives null and FillDrawCall gives false. NGUI batches widgets into UIDrawCall
    /// objects and renders them.
    /// </summary>
    public void RebuildAllDrawCalls() { }
    public void SetDirty() { mChanged = true; }
    public void Refresh() { mChanged = true; }
    public void SortWidgets() { widgets.Sort(UIWidget.PanelCompareFunc); }
    public void AddWidget(UIWidget w) { if (!widgets.Contains(w)) widgets.Add(w); }
    public void RemoveWidget(UIWidget w) { widgets.Remove(w); }
    public UIDrawCall FindDrawCall(UIWidget w) { return null; }
    public void FillAllDrawCalls() { }
    public bool FillDrawCall(UIDrawCall dc) { return false; }
    public override void SetRect(float x, float y, float width, float height) { mClipRange = new Vector4(x + width * 0.5f, y + height * 0.5f, width, height); }

    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 cr = finalClipRegion;
        float offsetX = cr.z * 0.5f, offsetY = cr.w * 0.5f;
        Vector2 minArea = new Vector2(cr.x - offsetX, cr.y - offsetY);
        Vector2 maxArea = new Vector2(cr.x + offsetX, cr.y + offsetY);
        if (softBorderPadding && mClipping == UIDrawCall.Clipping.SoftClip)
        {
            minArea.x += mClipSoftness.x; minArea.y += mClipSoftness.y;
            maxArea.x -= mClipSoftness.x; maxArea.y -= mClipSoftness.y;
        }
        Vector2 o = NGUIMath.ConstrainRect(min, max, minArea, maxArea);
        return new Vector3(o.x, o.y, 0f);
    }

    public bool ConstrainTargetToBounds(Transform target, ref Bounds targetBounds, bool immediate)
    {
        Vector3 offset = CalculateConstrainOffset(targetBounds.min, targetBounds.max);
        if (offset.sqrMagnitude > 0f)
        {
            target.localPosition += offset;
            targetBounds.center += offset;
            return true;
        }
        return false;
    }

    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
        return ConstrainTargetToBounds(target, ref bounds, immediate);
    }

    protected override void OnEnable() { base.OnEnable(); if (!list.Contains(this)) { list.Add(this); list.Sort(CompareFunc); } }
    protected override void OnDisable() { list.Remove(this); base.OnDisable(); }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }
    public enum Constraint { Fit, Fill, FitWidth, FitHeight }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth = false;
    public bool fitHeight = true;
    public bool adjustByDPI = false;
    public bool shrinkPortraitUI = false;

    public Constraint constraint { get { return fitWidth ? (fitHeight ? Constraint.Fit : Constraint.FitWidth) : (fitHeight ? Constraint.FitHeight : Constraint.Fill); } }
    public Scaling activeScaling { get { return scalingStyle == Scaling.ConstrainedOnMobiles ? Scaling.Constrained : scalingStyle; } }

    public int activeHeight
    {
        get
        {
            Vector2 screen = NGUITools.screenSize;
            if (screen.y <= 0f) screen = new Vector2(manualWidth, manualHeight);
            // adjustByDPI and shrinkPortraitUI are never read here. In NGUI they change the
            // flexible height for screen density and for portrait screens.
            if (activeScaling == Scaling.Flexible)
                return Mathf.Clamp(Mathf.RoundToInt(screen.y), minimumHeight, maximumHeight);
            float aspect = screen.x / screen.y;
            float initialAspect = (float)manualWidth / manualHeight;
            switch (constraint)
            {
                case Constraint.FitHeight: return manualHeight;
                case Constraint.FitWidth: return Mathf.RoundToInt(manualWidth / aspect);
                case Constraint.Fit: return initialAspect > aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
                case Constraint.Fill: return initialAspect < aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
            }
            return manualHeight;
        }
    }

    public float pixelSizeAdjustment { get { int height = Mathf.RoundToInt(NGUITools.screenSize.y); return height == -1 ? 1f : GetPixelSizeAdjustment(height); } }

    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        return root != null ? root.pixelSizeAdjustment : 1f;
    }

    public float GetPixelSizeAdjustment(int height)
    {
        height = Mathf.Max(2, height);
        if (activeScaling == Scaling.Constrained) return (float)activeHeight / height;
        if (height < minimumHeight) return (float)minimumHeight / height;
        if (height > maximumHeight) return (float)maximumHeight / height;
        return 1f;
    }

    /// <summary>
    /// Does nothing here, so the root's transform scale is never set. NGUI gives the root a uniform
    /// scale of 2 divided by activeHeight.
    /// </summary>
    public void UpdateScale(bool updateAnchors = true) { }

    public static void Broadcast(string funcName) { foreach (UIRoot root in list.ToArray()) if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver); }
    public static void Broadcast(string funcName, object param) { foreach (UIRoot root in list.ToArray()) if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver); }

    protected virtual void Awake() { }
    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); }
    protected virtual void Start() { }
}

public class UIWidgetContainer : MonoBehaviour { }

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    UIPanel mPanel;
    UIScrollView mDrag;

    protected virtual void Start()
    {
        mPanel = GetComponent<UIPanel>();
        mDrag = GetComponent<UIScrollView>();
    }

    protected virtual void Update() { AdvanceTowardsPosition(); }

    protected virtual void AdvanceTowardsPosition()
    {
        if (mPanel == null) mPanel = GetComponent<UIPanel>();
        float delta = RealTime.deltaTime;
        bool trigger = false;
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            enabled = false;
            trigger = true;
        }
        transform.localPosition = after;
        Vector3 offset = after - before;
        if (mPanel != null)
        {
            Vector2 cr = mPanel.clipOffset;
            cr.x -= offset.x;
            cr.y -= offset.y;
            mPanel.clipOffset = cr;
        }
        if (mDrag == null) mDrag = GetComponent<UIScrollView>();
        if (mDrag != null) mDrag.UpdateScrollbars(false);
        if (trigger && onFinished != null)
        {
            current = this;
            onFinished();
            current = null;
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    public static SpringPanel Stop(GameObject go)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp != null && sp.enabled) sp.enabled = false;
        return sp;
    }
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }
    public delegate void OnDragNotification();

    public static List<UIScrollView> list = new List<UIScrollView>();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool constrainOnDrag = false;
    public bool disableDragIfFits = false;
    public bool smoothDragStart = true;
    public bool iOSDragEmulation = true;
    public float scrollWheelFactor = 0.25f;
    public float momentumAmount = 35f;
    public float dampenStrength = 9f;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMoved;
    public OnDragNotification onStoppedMoving;
    [NonSerialized] public UICenterOnChild centerOnChild;

    protected UIPanel mPanel;
    protected bool mPressed = false;
    protected bool mDragStarted = false;
    /// <summary>
    /// Momentum is stored and cleared here but never applied. NGUI's scroll view moves the content
    /// by it each frame, decays it with dampenStrength, and then springs the content back within
    /// the panel.
    /// </summary>
    protected Vector3 mMomentum = Vector3.zero;
    protected bool mCalculatedBounds = false;
    protected Bounds mBounds;
    protected bool mIgnoreCallbacks = false;

    public static UIScrollView current;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
    public bool isDragging { get { return mPressed && mDragStarted; } }
    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

    public virtual Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
            }
            return mBounds;
        }
    }

    public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); } }
    public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); } }

    public virtual bool shouldMoveHorizontally
    {
        get
        {
            float size = bounds.size.x;
            if (panel != null && panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.x * 2f;
            return Mathf.RoundToInt(size - (panel != null ? panel.width : 0f)) > 0;
        }
    }

    public virtual bool shouldMoveVertically
    {
        get
        {
            float size = bounds.size.y;
            if (panel != null && panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.y * 2f;
            return Mathf.RoundToInt(size - (panel != null ? panel.height : 0f)) > 0;
        }
    }

    protected virtual bool shouldMove
    {
        get
        {
            if (!disableDragIfFits) return true;
            return (canMoveHorizontally && shouldMoveHorizontally) || (canMoveVertically && shouldMoveVertically);
        }
    }

    public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        if (panel == null) return false;
        Bounds b = bounds;
        Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
        if (!horizontal) constraint.x = 0f;
        if (!vertical) constraint.y = 0f;
        if (constraint.sqrMagnitude > 0.1f)
        {
            if (!instant && dragEffect == DragEffect.MomentumAndSpring)
            {
                Vector3 pos = transform.localPosition + constraint;
                pos.x = Mathf.Round(pos.x);
                pos.y = Mathf.Round(pos.y);
                SpringPanel.Begin(panel.gameObject, pos, 8f);
            }
            else
            {
                MoveRelative(constraint);
                mMomentum = Vector3.zero;
            }
            return true;
        }
        return false;
    }

    public void DisableSpring() { SpringPanel sp = GetComponent<SpringPanel>(); if (sp != null) sp.enabled = false; }

    public void UpdateScrollbars() { UpdateScrollbars(true); }

    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
        if (panel == null) return;
        if (recalculateBounds) mCalculatedBounds = false;
        if (horizontalScrollBar == null && verticalScrollBar == null) return;
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        if (horizontalScrollBar != null && b.max.x > b.min.x)
        {
            float extents = clip.z * 0.5f;
            UpdateScrollbars(horizontalScrollBar, clip.x - extents - b.min.x, b.max.x - extents - clip.x, b.size.x, clip.z, false);
        }
        if (verticalScrollBar != null && b.max.y > b.min.y)
        {
            float extents = clip.w * 0.5f;
            UpdateScrollbars(verticalScrollBar, clip.y - extents - b.min.y, b.max.y - extents - clip.y, b.size.y, clip.w, true);
        }
    }

    protected virtual void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
    {
        if (slider == null) return;
        mIgnoreCallbacks = true;
        float contentPadding;
        if (viewSize < contentSize)
        {
            contentMin = Mathf.Clamp01(contentMin / contentSize);
            contentMax = Mathf.Clamp01(contentMax / contentSize);
            contentPadding = contentMin + contentMax;
        }
        else
        {
            contentMin = Mathf.Clamp01(-contentMin / contentSize);
            contentMax = Mathf.Clamp01(-contentMax / contentSize);
            contentPadding = contentMin + contentMax;
        }
        slider.value = inverted ? (contentPadding > 0.001f ? 1f - contentMin / contentPadding : 0f) : (contentPadding > 0.001f ? contentMin / contentPadding : 1f);
        if (slider is UIScrollBar sb) sb.barSize = 1f - contentPadding;
        mIgnoreCallbacks = false;
    }

    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        if (panel == null) return;
        DisableSpring();
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 clip = panel.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
        if (panel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            left -= panel.clipSoftness.x; right += panel.clipSoftness.x;
            bottom -= panel.clipSoftness.y; top += panel.clipSoftness.y;
        }
        float ox = Mathf.Lerp(left, right, x);
        float oy = Mathf.Lerp(top, bottom, y);
        if (!updateScrollbars)
        {
            Vector3 pos = transform.localPosition;
            if (canMoveHorizontally) pos.x += clip.x - ox;
            if (canMoveVertically) pos.y += clip.y - oy;
            transform.localPosition = pos;
        }
        if (canMoveHorizontally) clip.x = ox;
        if (canMoveVertically) clip.y = oy;
        Vector4 cr = panel.baseClipRegion;
        panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
        if (updateScrollbars) UpdateScrollbars(false);
    }

    public void InvalidateBounds() { mCalculatedBounds = false; }

    [ContextMenu("Reset Clipping Position")]
    public void ResetPosition()
    {
        if (!NGUITools.GetActive(this)) return;
        mCalculatedBounds = false;
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, false);
        SetDragAmount(pv.x, 1f - pv.y, true);
    }

    public void UpdatePosition()
    {
        if (mIgnoreCallbacks || (horizontalScrollBar == null && verticalScrollBar == null)) return;
        mIgnoreCallbacks = true;
        mCalculatedBounds = false;
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : pv.x;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 1f - pv.y;
        SetDragAmount(x, y, false);
        UpdateScrollbars(true);
        mIgnoreCallbacks = false;
    }

    public void OnScrollBar()
    {
        if (mIgnoreCallbacks) return;
        mIgnoreCallbacks = true;
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
        SetDragAmount(x, y, false);
        mIgnoreCallbacks = false;
    }

    public virtual void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            panel.clipOffset = co;
        }
        UpdateScrollbars(false);
    }

    public void MoveAbsolute(Vector3 absolute)
    {
        Vector3 a = transform.InverseTransformPoint(absolute);
        Vector3 b = transform.InverseTransformPoint(Vector3.zero);
        MoveRelative(a - b);
    }

    public void Press(bool pressed)
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        if (pressed)
        {
            mPressed = true;
            mDragStarted = false;
            mMomentum = Vector3.zero;
            DisableSpring();
            current = this;
        }
        else
        {
            bool wasDragging = mDragStarted;
            mPressed = false;
            mDragStarted = false;
            if (restrictWithinPanel && panel != null && panel.clipping != UIDrawCall.Clipping.None)
                RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
            if (wasDragging) onDragFinished?.Invoke();
            if (current == this) current = null;
        }
    }

    public void Drag()
    {
        if (!enabled || !gameObject.activeInHierarchy || !shouldMove) return;
        if (!mPressed) Press(true);
        if (!mDragStarted)
        {
            mDragStarted = true;
            onDragStarted?.Invoke();
        }
        // The raw touch delta is applied as a local offset. Unlike NGUI, the touch is not
        // projected onto the panel's plane, no momentum builds up, and smoothDragStart and
        // iOSDragEmulation have no effect.
        Vector2 d = UICamera.currentTouch != null ? UICamera.currentTouch.delta : Vector2.zero;
        Vector3 offset = new Vector3(d.x, d.y, 0f);
        if (movement == Movement.Horizontal) offset.y = 0f;
        else if (movement == Movement.Vertical) offset.x = 0f;
        else if (movement == Movement.Custom) { offset.x *= customMovement.x; offset.y *= customMovement.y; }
        MoveRelative(offset);
    }

    /// <summary>
    /// The scroll wheel has no effect in this stub. NGUI turns delta times scrollWheelFactor into
    /// momentum that moves the content.
    /// </summary>
    public void Scroll(float delta) { }

    protected virtual void Awake() { mPanel = GetComponent<UIPanel>(); }
    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); mPressed = false; mDragStarted = false; }
    protected virtual void Start() { UpdateScrollbars(true); }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
    [NonSerialized] public EventDelegate.Callback onClickEventDelegate;
    [SerializeField, HideInInspector] UIScrollView draggablePanel;

    protected virtual void OnEnable()
    {
        if (scrollView == null) scrollView = draggablePanel != null ? draggablePanel : NGUITools.FindInParents<UIScrollView>(transform.parent);
    }

    protected virtual void Start()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(transform.parent);
    }

    protected virtual void OnPress(bool pressed)
    {
        if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (scrollView != null && NGUITools.GetActive(this)) scrollView.Drag();
    }

    protected virtual void OnScroll(float delta)
    {
        if (scrollView != null && NGUITools.GetActive(this)) scrollView.Scroll(delta);
    }

    protected virtual void OnClick()
    {
        onClickEventDelegate?.Invoke();
    }

    public void OnPan(Vector2 delta) { }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public float nextPageThreshold = 0f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    protected virtual void Start() { Recenter(); }
    protected virtual void OnEnable() { if (mScrollView != null) { mScrollView.centerOnChild = this; Recenter(); } }
    protected virtual void OnDisable() { if (mScrollView != null) mScrollView.centerOnChild = null; }

    [ContextMenu("Recenter")]
    public void Recenter()
    {
        if (mScrollView == null)
        {
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (mScrollView == null) { enabled = false; return; }
            mScrollView.centerOnChild = this;
        }
        if (mScrollView.panel == null) return;
        Vector3[] corners = mScrollView.panel.worldCorners;
        Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
        float min = float.MaxValue;
        Transform closest = null;
        Transform t = transform;
        // nextPageThreshold is not used: the active child nearest the panel centre is always
        // picked. NGUI can instead step to the next or previous child when the drag went past that
        // threshold.
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeInHierarchy) continue;
            float sqr = (child.position - panelCenter).sqrMagnitude;
            if (sqr < min) { min = sqr; closest = child; }
        }
        CenterOn(closest, panelCenter);
    }

    void CenterOn(Transform target, Vector3 panelCenter)
    {
        if (target != null && mScrollView != null && mScrollView.panel != null)
        {
            Transform panelTrans = mScrollView.panel.transform;
            mCenteredObject = target.gameObject;
            Vector3 cp = panelTrans.InverseTransformPoint(target.position);
            Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
            Vector3 localOffset = cp - cc;
            if (!mScrollView.canMoveHorizontally) localOffset.x = 0f;
            if (!mScrollView.canMoveVertically) localOffset.y = 0f;
            localOffset.z = 0f;
            SpringPanel.Begin(mScrollView.panel.gameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
        }
        else mCenteredObject = null;
        onCenter?.Invoke(mCenteredObject);
    }

    public void CenterOn(Transform target)
    {
        if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScrollView != null && mScrollView.panel != null)
        {
            Vector3[] corners = mScrollView.panel.worldCorners;
            CenterOn(target, (corners[2] + corners[0]) * 0.5f);
        }
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex = 0;
    public int maxIndex = 0;
    public bool hideInactive = false;
    public OnInitializeItem onInitializeItem;

    protected UIPanel mPanel;
    protected UIScrollView mScroll;
    protected bool mHorizontal = false;
    protected bool mFirstTime = true;
    protected List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        if (mScroll != null) mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
        mFirstTime = false;
    }

    protected virtual void OnMove(UIPanel panel) { WrapContent(); }

    [ContextMenu("Sort Based on Scroll Movement")]
    public virtual void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        ResetChildPositions();
    }

    [ContextMenu("Sort Alphabetically")]
    public virtual void SortAlphabetically()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        mChildren.Sort((a, b) => string.Compare(a.name, b.name, StringComparison.Ordinal));
        ResetChildPositions();
    }

    void CollectChildren()
    {
        mChildren.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (hideInactive && !t.gameObject.activeInHierarchy) continue;
            mChildren.Add(t);
        }
    }

    protected bool CacheScrollView()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        if (mScroll == null) return false;
        if (mScroll.movement == UIScrollView.Movement.Horizontal) mHorizontal = true;
        else if (mScroll.movement == UIScrollView.Movement.Vertical) mHorizontal = false;
        else return false;
        return true;
    }

    protected virtual void ResetChildPositions()
    {
        for (int i = 0; i < mChildren.Count; i++)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    public virtual void WrapContent()
    {
        if (mPanel == null && !CacheScrollView()) return;
        if (mChildren.Count == 0) CollectChildren();
        float extents = itemSize * mChildren.Count * 0.5f;
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; i++) corners[i] = transform.InverseTransformPoint(corners[i]);
        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
        float ext2 = extents * 2f;
        // cullContent is never read here, so items outside the view stay active. NGUI deactivates
        // them when culling is on.
        for (int i = 0; i < mChildren.Count; i++)
        {
            Transform t = mChildren[i];
            if (t == null) continue;
            Vector3 pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            float shift = distance < -extents ? ext2 : distance > extents ? -ext2 : 0f;
            if (shift != 0f)
            {
                if (mHorizontal) pos.x += shift; else pos.y += shift;
                int realIndex = mHorizontal ? Mathf.RoundToInt(pos.x / itemSize) : Mathf.RoundToInt(pos.y / itemSize);
                if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex)) { t.localPosition = pos; UpdateItem(t, i); }
            }
            else if (mFirstTime) UpdateItem(t, i);
        }
    }

    protected virtual void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = mScroll != null && mScroll.movement == UIScrollView.Movement.Vertical
            ? Mathf.RoundToInt(item.localPosition.y / itemSize)
            : Mathf.RoundToInt(item.localPosition.x / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }
}

public class UIGrid : UIWidgetContainer
{
    public delegate void OnReposition();
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly = false;
    public bool hideInactive = false;
    public bool keepWithinPanel = false;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;
    [SerializeField, HideInInspector] bool sorted = false;

    protected bool mReposition = false;
    protected UIPanel mPanel;
    protected bool mInitDone = false;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        var list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; i++)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
        }
        if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
        {
            if (sorting == Sorting.Alphabetic) list.Sort(SortByName);
            else if (sorting == Sorting.Horizontal) list.Sort(SortHorizontal);
            else if (sorting == Sorting.Vertical) list.Sort(SortVertical);
            else if (onCustomSort != null) list.Sort(onCustomSort);
            else Sort(list);
        }
        return list;
    }

    public Transform GetChild(int index) { List<Transform> list = GetChildList(); return index < list.Count ? list[index] : null; }
    public int GetIndex(Transform trans) { return GetChildList().IndexOf(trans); }

    [Obsolete("Use gameObject.AddChild or transform.parent = gridTransform")]
    public void AddChild(Transform trans) { if (trans != null) { trans.parent = transform; ResetPosition(GetChildList()); } }
    [Obsolete("Use gameObject.AddChild or transform.parent = gridTransform")]
    public void AddChild(Transform trans, bool sort) { AddChild(trans); }

    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        if (list.Remove(t))
        {
            ResetPosition(list);
            return true;
        }
        return false;
    }

    protected virtual void Init()
    {
        mInitDone = true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    protected virtual void Start()
    {
        if (!mInitDone) Init();
        bool smooth = animateSmoothly;
        animateSmoothly = false;
        Reposition();
        animateSmoothly = smooth;
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void OnValidate() { if (!Application.isPlaying && NGUITools.GetActive(this)) Reposition(); }

    public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name, StringComparison.Ordinal); }
    public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
    public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }
    protected virtual void Sort(List<Transform> list) { }

    [ContextMenu("Execute")]
    public virtual void Reposition()
    {
        if (Application.isPlaying && !mInitDone && NGUITools.GetActive(gameObject)) Init();
        if (sorted) { sorted = false; if (sorting == Sorting.None) sorting = Sorting.Alphabetic; }
        List<Transform> list = GetChildList();
        ResetPosition(list);
        if (keepWithinPanel) ConstrainWithinPanel();
        onReposition?.Invoke();
    }

    public void ConstrainWithinPanel()
    {
        List<Transform> list = GetChildList();
        foreach (Transform t in list)
        {
            if (mPanel != null) mPanel.ConstrainTargetToBounds(t, true);
            UIScrollView sv = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
            if (sv != null) sv.UpdateScrollbars(true);
        }
    }

    protected virtual void ResetPosition(List<Transform> list)
    {
        mReposition = false;
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            float depth = pos.z;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
                if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
            }
            else pos = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, depth) : new Vector3(cellWidth * y, -cellHeight * x, depth);
            // animateSmoothly is ignored here, so children jump straight to their cells. While
            // playing, NGUI moves them there with SpringPosition instead.
            t.localPosition = pos;
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            float fx, fy;
            if (arrangement == Arrangement.Horizontal) { fx = Mathf.Lerp(0f, maxX * cellWidth, po.x); fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y); }
            else { fx = Mathf.Lerp(0f, maxY * cellWidth, po.x); fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y); }
            foreach (Transform t in list)
            {
                Vector3 pos = t.localPosition;
                pos.x -= fx;
                pos.y -= fy;
                t.localPosition = pos;
            }
        }
    }
}

public class UITable : UIWidgetContainer
{
    public delegate void OnReposition();
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    public bool keepWithinPanel = false;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    protected UIPanel mPanel;
    protected bool mInitDone = false;
    protected bool mReposition = false;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        var list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; i++)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
        }
        if (sorting != Sorting.None)
        {
            if (sorting == Sorting.Alphabetic) list.Sort(UIGrid.SortByName);
            else if (sorting == Sorting.Horizontal) list.Sort(UIGrid.SortHorizontal);
            else if (sorting == Sorting.Vertical) list.Sort(UIGrid.SortVertical);
            else if (onCustomSort != null) list.Sort(onCustomSort);
            else Sort(list);
        }
        return list;
    }

    protected virtual void Sort(List<Transform> list) { list.Sort(UIGrid.SortByName); }

    protected virtual void Start()
    {
        Init();
        Reposition();
        enabled = false;
    }

    protected virtual void Init()
    {
        mInitDone = true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    protected virtual void LateUpdate()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    protected virtual void OnValidate() { if (!Application.isPlaying && NGUITools.GetActive(this)) Reposition(); }

    protected void RepositionVariableSize(List<Transform> children)
    {
        float xOffset = 0, yOffset = 0;
        int cols = columns > 0 ? children.Count / columns + 1 : 1;
        int rows = columns > 0 ? columns : children.Count;
        var bounds = new Bounds[cols, rows];
        var boundsRows = new Bounds[rows];
        var boundsCols = new Bounds[cols];
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
            Vector3 scale = t.localScale;
            b.min = Vector3.Scale(b.min, scale);
            b.max = Vector3.Scale(b.max, scale);
            bounds[y, x] = b;
            boundsRows[x].Encapsulate(b);
            boundsCols[y].Encapsulate(b);
            if (++x >= columns && columns > 0) { x = 0; ++y; }
        }
        x = 0; y = 0;
        Vector2 po = NGUIMath.GetPivotOffset(cellAlignment);
        foreach (Transform t in children)
        {
            Bounds b = bounds[y, x];
            Bounds br = boundsRows[x];
            Bounds bc = boundsCols[y];
            Vector3 pos = t.localPosition;
            pos.x = xOffset + b.extents.x - b.center.x;
            pos.x -= Mathf.Lerp(0f, b.max.x - b.min.x - br.max.x + br.min.x, po.x) - padding.x;
            if (direction == Direction.Down)
            {
                pos.y = -yOffset - b.extents.y - b.center.y;
                pos.y += Mathf.Lerp(b.max.y - b.min.y - bc.max.y + bc.min.y, 0f, po.y) - padding.y;
            }
            else
            {
                pos.y = yOffset + b.extents.y - b.center.y;
                pos.y -= Mathf.Lerp(0f, b.max.y - b.min.y - bc.max.y + bc.min.y, po.y) - padding.y;
            }
            xOffset += br.size.x + padding.x * 2f;
            t.localPosition = pos;
            if (++x >= columns && columns > 0)
            {
                x = 0; ++y;
                xOffset = 0f;
                yOffset += bc.size.y + padding.y * 2f;
            }
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            po = NGUIMath.GetPivotOffset(pivot);
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
            float fx = Mathf.Lerp(0f, b.size.x, po.x);
            float fy = Mathf.Lerp(-b.size.y, 0f, po.y);
            Transform myTrans = transform;
            for (int i = 0; i < myTrans.childCount; i++)
            {
                Transform t = myTrans.GetChild(i);
                SpringPosition sp = t.GetComponent<SpringPosition>();
                Vector3 pos = sp != null && sp.enabled ? sp.target : t.localPosition;
                pos.x -= fx;
                pos.y -= fy;
                if (sp != null && sp.enabled) sp.target = pos; else t.localPosition = pos;
            }
        }
    }

    [ContextMenu("Execute")]
    public virtual void Reposition()
    {
        if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this)) Init();
        mReposition = false;
        List<Transform> ch = GetChildList();
        if (ch.Count > 0) RepositionVariableSize(ch);
        if (keepWithinPanel && mPanel != null)
        {
            mPanel.ConstrainTargetToBounds(transform, true);
            UIScrollView sv = mPanel.GetComponent<UIScrollView>();
            if (sv != null) sv.UpdateScrollbars(true);
        }
        onReposition?.Invoke();
    }
}

public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();
    public static SpringPosition current;
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public bool worldSpace = false;
    public bool ignoreTimeScale = false;
    public bool updateScrollView = false;
    public OnFinished onFinished;

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        Vector3 pos = worldSpace ? transform.position : transform.localPosition;
        pos = NGUIMath.SpringLerp(pos, target, strength, delta);
        bool done = (pos - target).sqrMagnitude < 0.01f;
        if (done) pos = target;
        // updateScrollView is never read in this stub. When it is set, NGUI refreshes the parent
        // scroll view's scrollbars as the spring moves.
        if (worldSpace) transform.position = pos; else transform.localPosition = pos;
        if (done)
        {
            enabled = false;
            current = this;
            onFinished?.Invoke();
            current = null;
        }
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null) sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        if (!sp.enabled) sp.enabled = true;
        return sp;
    }
}
