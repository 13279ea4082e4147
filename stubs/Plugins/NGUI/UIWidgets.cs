// Stand-in for NGUI (Tasharen Entertainment): UIRect, UIWidget and the widgets (UILabel, UISprite, UITexture), atlases, fonts, geometry, draw calls.
// Widgets keep their state (text, colour, alpha, size, depth, pivot, sprite, texture); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class UIRect : MonoBehaviour
{
    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;
        [NonSerialized] public UIRect rect;
        [NonSerialized] public Camera targetCam;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute) { this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
        public void Set(Transform target, float relative, float absolute) { this.target = target; this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
        public void SetToNearest(float abs0, float abs1, float abs2) { SetToNearest(0f, 0.5f, 1f, abs0, abs1, abs2); }

        public void SetToNearest(float rel0, float rel1, float rel2, float abs0, float abs1, float abs2)
        {
            float a0 = Mathf.Abs(abs0), a1 = Mathf.Abs(abs1), a2 = Mathf.Abs(abs2);
            if (a0 < a1 && a0 < a2) Set(rel0, abs0);
            else if (a1 < a0 && a1 < a2) Set(rel1, abs1);
            else Set(rel2, abs2);
        }

        /// <summary>
        /// Both setters ignore the parent and the anchor target and only round localPos into
        /// absolute, leaving relative alone. NGUI instead subtracts the point that relative picks
        /// between the target's sides.
        /// </summary>
        public void SetHorizontal(Transform parent, float localPos) { absolute = Mathf.FloorToInt(localPos + 0.5f); }
        public void SetVertical(Transform parent, float localPos) { absolute = Mathf.FloorToInt(localPos + 0.5f); }
        public Vector3[] GetSides(Transform relativeTo) { return rect != null ? rect.GetSides(relativeTo) : null; }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    [NonSerialized] public float finalAlphaCache = 1f;
    protected bool mChanged = true;
    protected bool mStarted = false;

    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }
    /// <summary>
    /// Always gives Camera.main in this stub, unlike NGUI, which uses the camera that draws this
    /// rect's layer.
    /// </summary>
    public Camera anchorCamera { get { return Camera.main; } }
    public bool isFullyAnchored { get { return leftAnchor.target && rightAnchor.target && topAnchor.target && bottomAnchor.target; } }
    public virtual bool isAnchoredHorizontally { get { return leftAnchor.target || rightAnchor.target; } }
    public virtual bool isAnchoredVertically { get { return bottomAnchor.target || topAnchor.target; } }
    public virtual bool canBeAnchored { get { return true; } }
    public float cameraRayDistance { get { return 0f; } }

    public UIRect parent
    {
        get
        {
            Transform p = transform != null ? transform.parent : null;
            return p != null ? NGUITools.FindInParents<UIRect>(p.gameObject) : null;
        }
    }

    public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

    public abstract float alpha { get; set; }
    public virtual float finalAlpha { get { return CalculateFinalAlpha(Time.frameCount); } }
    public abstract float CalculateFinalAlpha(int frameID);
    public abstract Vector3[] localCorners { get; }
    public abstract Vector3[] worldCorners { get; }

    public virtual void Invalidate(bool includeChildren) { mChanged = true; }

    public virtual Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        var sides = new Vector3[4];
        sides[0] = Vector3.Lerp(c[0], c[1], 0.5f);
        sides[1] = Vector3.Lerp(c[1], c[2], 0.5f);
        sides[2] = Vector3.Lerp(c[2], c[3], 0.5f);
        sides[3] = Vector3.Lerp(c[3], c[0], 0.5f);
        if (relativeTo != null) for (int i = 0; i < 4; i++) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
        return sides;
    }

    public virtual void ParentHasChanged() { mChanged = true; }
    /// <summary>
    /// OnAnchor is empty here and no class in this file overrides it. Anchor targets and offsets
    /// are stored but never move or resize a widget, whereas NGUI's widgets apply them in OnAnchor.
    /// </summary>
    public void UpdateAnchors() { OnAnchor(); }
    protected virtual void OnAnchor() { }

    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t; rightAnchor.target = t; topAnchor.target = t; bottomAnchor.target = t;
        ResetAnchors();
    }

    public void SetAnchor(GameObject go) { SetAnchor(go != null ? go.transform : null); }

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.target = t; rightAnchor.target = t; topAnchor.target = t; bottomAnchor.target = t;
        leftAnchor.relative = 0f; rightAnchor.relative = 1f; bottomAnchor.relative = 0f; topAnchor.relative = 1f;
        leftAnchor.absolute = left; rightAnchor.absolute = right; bottomAnchor.absolute = bottom; topAnchor.absolute = top;
    }

    public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.target = t; rightAnchor.target = t; topAnchor.target = t; bottomAnchor.target = t;
        leftAnchor.relative = left; rightAnchor.relative = right; bottomAnchor.relative = bottom; topAnchor.relative = top;
        leftAnchor.absolute = leftOffset; rightAnchor.absolute = rightOffset; bottomAnchor.absolute = bottomOffset; topAnchor.absolute = topOffset;
    }

    public void ResetAnchors()
    {
        leftAnchor.rect = leftAnchor.target != null ? leftAnchor.target.GetComponent<UIRect>() : null;
        rightAnchor.rect = rightAnchor.target != null ? rightAnchor.target.GetComponent<UIRect>() : null;
        topAnchor.rect = topAnchor.target != null ? topAnchor.target.GetComponent<UIRect>() : null;
        bottomAnchor.rect = bottomAnchor.target != null ? bottomAnchor.target.GetComponent<UIRect>() : null;
    }

    public void ResetAndUpdateAnchors() { ResetAnchors(); UpdateAnchors(); }
    public abstract void SetRect(float x, float y, float width, float height);

    protected virtual void Awake() { }
    protected virtual void OnEnable() { mChanged = true; OnInit(); }
    protected virtual void OnInit() { }
    protected virtual void OnDisable() { }
    protected virtual void Start() { mStarted = true; OnStart(); }
    protected virtual void OnStart() { }
    protected virtual void OnValidate() { }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }
    public delegate void OnDimensionsChanged();
    public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset, List<Vector3> verts, List<Vector2> uvs, List<Color> cols);
    public delegate bool HitCheck(Vector3 worldPos);

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected Material mMat;

    public OnDimensionsChanged onChange;
    public OnPostFillCallback onPostFill;
    public UIDrawCall.OnRenderCallback mOnRender;
    public bool autoResizeBoxCollider = false;
    public bool hideIfOffScreen = false;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;
    public HitCheck hitCheck;
    [NonSerialized] public UIPanel panelCache;
    [NonSerialized] public UIGeometry geometry = new UIGeometry();
    [NonSerialized] public bool fillGeometry = true;
    [NonSerialized] public UIDrawCall drawCall;

    public UIDrawCall.OnRenderCallback onRender { get { return mOnRender; } set { mOnRender = value; } }

    /// <summary>
    /// The setter stores the value in panelCache, but the getter never reads it and always searches
    /// the parents again. In NGUI the assigned panel is what the getter returns.
    /// </summary>
    public UIPanel panel
    {
        get { return gameObject != null ? NGUITools.FindInParents<UIPanel>(gameObject) : null; }
        set { panelCache = value; }
    }

    public Vector4 drawRegion { get; set; } = new Vector4(0f, 0f, 1f, 1f);
    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(pivot); } }

    public int width
    {
        get { return mWidth; }
        set
        {
            int v = Mathf.Max(value, minWidth);
            if (mWidth == v) return;
            mWidth = v;
            if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
            DimensionsChanged();
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            int v = Mathf.Max(value, minHeight);
            if (mHeight == v) return;
            mHeight = v;
            if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
            DimensionsChanged();
        }
    }

    protected void DimensionsChanged()
    {
        MarkAsChanged();
        if (autoResizeBoxCollider) ResizeCollider();
        onChange?.Invoke();
    }

    public Color color
    {
        get { return mColor; }
        set { if (mColor != value) { mColor = value; mChanged = true; } }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { if (mColor.a != value) { mColor.a = value; mChanged = true; } }
    }

    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; } }
    public bool hasVertices { get { return geometry != null && geometry.hasVertices; } }

    public Pivot rawPivot
    {
        get { return mPivot; }
        set { if (mPivot != value) { mPivot = value; mChanged = true; } }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            Vector3 before = worldCorners[0];
            mPivot = value;
            mChanged = true;
            Vector3 after = worldCorners[0];
            Transform t = transform;
            Vector3 pos = t.position;
            float z = t.localPosition.z;
            pos.x += before.x - after.x;
            pos.y += before.y - after.y;
            t.position = pos;
            pos = t.localPosition;
            pos.x = Mathf.Round(pos.x);
            pos.y = Mathf.Round(pos.y);
            pos.z = z;
            t.localPosition = pos;
        }
    }

    public int depth
    {
        get { return mDepth; }
        set { if (mDepth != value) { mDepth = value; mChanged = true; } }
    }

    public int raycastDepth { get { UIPanel p = panel; return p != null ? mDepth + p.depth * 1000 : mDepth; } }

    public override Vector3[] localCorners
    {
        get
        {
            Vector2 offset = pivotOffset;
            float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight;
            float x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public virtual Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
    public Vector3 localCenter { get { Vector3[] c = localCorners; return Vector3.Lerp(c[0], c[2], 0.5f); } }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Transform t = transform;
            for (int i = 0; i < 4; i++) c[i] = t.TransformPoint(c[i]);
            return c;
        }
    }

    public Vector3 worldCenter { get { return transform.TransformPoint(localCenter); } }

    public virtual Vector4 drawingDimensions
    {
        get
        {
            Vector2 offset = pivotOffset;
            float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight;
            return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
        }
    }

    public virtual Material material { get { return mMat; } set { mMat = value; } }
    /// <summary>
    /// Assigning mainTexture or shader on a plain widget is silently ignored here, while NGUI's
    /// UIWidget throws NotImplementedException for these setters.
    /// </summary>
    public virtual Texture mainTexture { get { return mMat != null ? mMat.mainTexture : null; } set { } }
    public virtual Shader shader { get { return mMat != null ? mMat.shader : null; } set { } }
    public virtual Vector4 border { get { return Vector4.zero; } set { } }
    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }
    public bool showHandlesWithMoveTool { get { return true; } }
    public bool isSelectable { get { return true; } }

    public void SetDimensions(int w, int h)
    {
        if (mWidth == w && mHeight == h) return;
        mWidth = Mathf.Max(w, minWidth);
        mHeight = Mathf.Max(h, minHeight);
        DimensionsChanged();
    }

    public override void SetRect(float x, float y, float width, float height)
    {
        Vector2 po = pivotOffset;
        float fx = Mathf.Lerp(x, x + width, po.x), fy = Mathf.Lerp(y, y + height, po.y);
        transform.localPosition = new Vector3(Mathf.Floor(fx + 0.5f), Mathf.Floor(fy + 0.5f), transform.localPosition.z);
        SetDimensions(Mathf.FloorToInt(width + 0.5f), Mathf.FloorToInt(height + 0.5f));
    }

    public void ResizeCollider()
    {
        Vector4 d = drawingDimensions;
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
        {
            box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f);
            box.size = new Vector3(d.z - d.x, d.w - d.y);
            return;
        }
        BoxCollider2D box2 = GetComponent<BoxCollider2D>();
        if (box2 != null)
        {
            box2.offset = new Vector2((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f);
            box2.size = new Vector2(d.z - d.x, d.w - d.y);
        }
    }

    public static int FullCompareFunc(UIWidget left, UIWidget right)
    {
        int val = UIPanel.CompareFunc(left.panel, right.panel);
        return val == 0 ? PanelCompareFunc(left, right) : val;
    }

    public static int PanelCompareFunc(UIWidget left, UIWidget right) { return left.mDepth.CompareTo(right.mDepth); }

    public Bounds CalculateBounds() { return CalculateBounds(null); }

    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3[] c = relativeParent == null ? localCorners : worldCorners;
        if (relativeParent != null) for (int i = 0; i < 4; i++) c[i] = relativeParent.InverseTransformPoint(c[i]);
        Bounds b = new Bounds(c[0], Vector3.zero);
        for (int j = 1; j < 4; j++) b.Encapsulate(c[j]);
        return b;
    }

    public void SetDirty() { mChanged = true; }
    public virtual void MarkAsChanged() { mChanged = true; }
    /// <summary>
    /// CheckLayer and RemoveFromPanel do nothing in this stub. In NGUI they move the widget to its
    /// panel's layer and take it out of that panel's draw calls.
    /// </summary>
    public void CheckLayer() { }
    public void RemoveFromPanel() { }
    /// <summary>
    /// Only the local position is rounded here. NGUI's UIWidget also resets the local scale to the
    /// sign of x and y, with z set to 1.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x); pos.y = Mathf.Round(pos.y); pos.z = Mathf.Round(pos.z);
        transform.localPosition = pos;
    }

    /// <summary>
    /// These per-frame calls return fixed values and change no state. NGUI's panel uses them to
    /// recompute visibility, transforms and vertices.
    /// </summary>
    public bool UpdateVisibility(bool visibleByAlpha, bool visibleByPanel) { return true; }
    public bool UpdateTransform(int frame) { return false; }
    public bool UpdateGeometry(int frame) { return false; }
    public virtual void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols) { }

    public override float CalculateFinalAlpha(int frameID)
    {
        UIRect p = parent;
        return p != null ? p.CalculateFinalAlpha(frameID) * mColor.a : mColor.a;
    }

    public float CalculateCumulativeAlpha(int frameID) { return CalculateFinalAlpha(frameID); }

    public override void ParentHasChanged() { base.ParentHasChanged(); }

    protected override void OnEnable() { base.OnEnable(); }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never, OnDesktop, Always }
    public enum Modifier { None, ToUppercase, ToLowercase, Custom = 255 }
    public delegate string ModifierFunc(string s);

    [SerializeField] protected string mText = "";
    [SerializeField] protected int mFontSize = 16;
    [SerializeField] protected FontStyle mFontStyle = FontStyle.Normal;
    [SerializeField] protected NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] protected bool mEncoding = true;
    [SerializeField] protected int mMaxLineCount = 0;
    [SerializeField] protected Effect mEffectStyle = Effect.None;
    [SerializeField] protected Color mEffectColor = Color.black;
    [SerializeField] protected NGUIText.SymbolStyle mSymbols = NGUIText.SymbolStyle.Normal;
    [SerializeField] protected Vector2 mEffectDistance = Vector2.one;
    [SerializeField] protected Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] protected bool mApplyGradient = false;
    [SerializeField] protected Color mGradientTop = Color.white;
    [SerializeField] protected Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] protected int mSpacingX = 0;
    [SerializeField] protected int mSpacingY = 0;
    [SerializeField] protected bool mUseFloatSpacing = false;
    [SerializeField] protected float mFloatSpacingX = 0f;
    [SerializeField] protected float mFloatSpacingY = 0f;
    [SerializeField] protected bool mOverflowEllipsis = false;
    [SerializeField] protected int mOverflowWidth = 0;
    [SerializeField] protected int mOverflowHeight = 0;
    [SerializeField] protected Modifier mModifier = Modifier.None;
    [SerializeField] protected Font mTrueTypeFont;
    [SerializeField] protected UIFont mFont;

    public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;
    public ModifierFunc customModifier;
    [NonSerialized] public List<KeyValuePair<int, int>> ignoreEncodings;

    [NonSerialized] string mProcessedText;
    [NonSerialized] bool mShouldBeProcessed = true;
    [NonSerialized] Vector2 mCalculatedSize = Vector2.zero;
    [NonSerialized] readonly List<TextImage> mTextImages = new List<TextImage>();

    public string text
    {
        get { return mText; }
        set
        {
            if (mText == value) return;
            mText = value ?? "";
            mShouldBeProcessed = true;
            ProcessText();
            MarkAsChanged();
        }
    }

    public int defaultFontSize { get { return mFont != null ? mFont.defaultSize : 16; } }
    public int fontSize { get { return mFontSize; } set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; ProcessAndRequest(); } } }
    /// <summary>
    /// The fontStyle, alignment and supportEncoding setters only store the value here and do not
    /// mark the label for reprocessing, so processedText and printedSize keep their old values
    /// until text, fontSize or another setter that calls ProcessAndRequest runs. NGUI marks the
    /// label as changed on these.
    /// </summary>
    public FontStyle fontStyle { get { return mFontStyle; } set { mFontStyle = value; } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
    public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
    public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
    public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
    public int spacingX { get { return mSpacingX; } set { if (mSpacingX != value) { mSpacingX = value; ProcessAndRequest(); } } }
    public int spacingY { get { return mSpacingY; } set { if (mSpacingY != value) { mSpacingY = value; ProcessAndRequest(); } } }
    public bool useFloatSpacing { get { return mUseFloatSpacing; } set { mUseFloatSpacing = value; } }
    public float floatSpacingX { get { return mFloatSpacingX; } set { mFloatSpacingX = value; } }
    public float floatSpacingY { get { return mFloatSpacingY; } set { mFloatSpacingY = value; } }
    public float effectiveSpacingY { get { return mUseFloatSpacing ? mFloatSpacingY : mSpacingY; } }
    public float effectiveSpacingX { get { return mUseFloatSpacing ? mFloatSpacingX : mSpacingX; } }
    public bool overflowEllipsis { get { return mOverflowEllipsis; } set { mOverflowEllipsis = value; } }
    public int overflowWidth { get { return mOverflowWidth; } set { if (mOverflowWidth != value) { mOverflowWidth = value; ProcessAndRequest(); } } }
    public int overflowHeight { get { return mOverflowHeight; } set { mOverflowHeight = value; } }
    public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
    public NGUIText.SymbolStyle symbolStyle { get { return mSymbols; } set { mSymbols = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { if (mOverflow != value) { mOverflow = value; ProcessAndRequest(); } } }
    public bool multiLine { get { return mMaxLineCount != 1; } set { mMaxLineCount = value ? 0 : 1; } }
    public int maxLineCount { get { return mMaxLineCount; } set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); ProcessAndRequest(); } } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
    public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }
    public Modifier modifier { get { return mModifier; } set { mModifier = value; } }
    public bool shrinkToFit { get { return mOverflow == Overflow.ShrinkContent; } set { if (value) overflowMethod = Overflow.ShrinkContent; } }
    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
    public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }
    public Object ambigiousFont { get { return mFont != null ? (Object)mFont : mTrueTypeFont; } set { if (value is UIFont f) mFont = f; else if (value is Font tf) mTrueTypeFont = tf; } }
    public bool isAnchoredHorizontallyText { get { return isAnchoredHorizontally; } }

    public string processedText
    {
        get
        {
            if (mShouldBeProcessed) ProcessText();
            return mProcessedText ?? "";
        }
    }

    public Vector2 printedSize { get { if (mShouldBeProcessed) ProcessText(); return mCalculatedSize; } }
    public override Vector2 localSize { get { if (mShouldBeProcessed) ProcessText(); return base.localSize; } }
    public List<TextImage> textImages { get { if (mShouldBeProcessed) ProcessText(); return mTextImages; } }

    public override Material material { get { return mMat != null ? mMat : (mFont != null ? mFont.material : null); } set { mMat = value; } }
    public override Texture mainTexture { get { Material m = material; return m != null ? m.mainTexture : null; } set { } }
    public override int minWidth { get { return 2; } }
    public override int minHeight { get { return 2; } }

    public override void MarkAsChanged() { mShouldBeProcessed = true; base.MarkAsChanged(); }
    void ProcessAndRequest() { mShouldBeProcessed = true; ProcessText(); }

    public void ProcessText() { ProcessText(false, true); }

    public void ProcessText(bool legacyMode, bool full)
    {
        mShouldBeProcessed = false;
        mProcessedText = NGUIText.ProcessImages(mText, mTextImages);
        if (mModifier == Modifier.ToUppercase) mProcessedText = mProcessedText.ToUpperInvariant();
        else if (mModifier == Modifier.ToLowercase) mProcessedText = mProcessedText.ToLowerInvariant();
        else if (mModifier == Modifier.Custom && customModifier != null) mProcessedText = customModifier(mProcessedText);

        UpdateNGUIText();
        if (mOverflow == Overflow.ResizeFreely)
        {
            NGUIText.rectWidth = mOverflowWidth > 0 ? mOverflowWidth : 1000000;
            NGUIText.regionWidth = NGUIText.rectWidth;
        }
        if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) { NGUIText.rectHeight = 1000000; NGUIText.regionHeight = 1000000; }
        mCalculatedSize = string.IsNullOrEmpty(mProcessedText) ? Vector2.zero : NGUIText.CalculatePrintedSize(mProcessedText);

        // Under ShrinkContent and ClampContent this stub changes neither the size nor the font
        // scale. NGUI shrinks the text to fit under ShrinkContent and cuts off what does not fit
        // under ClampContent.
        if (full)
        {
            int lineHeight = mFontSize + (int)effectiveSpacingY;
            if (mOverflow == Overflow.ResizeFreely)
            {
                mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(mCalculatedSize.x));
                mHeight = Mathf.Max(minHeight, Mathf.Max(lineHeight - (int)effectiveSpacingY, Mathf.RoundToInt(mCalculatedSize.y)));
            }
            else if (mOverflow == Overflow.ResizeHeight)
            {
                mHeight = Mathf.Max(minHeight, Mathf.Max(lineHeight - (int)effectiveSpacingY, Mathf.RoundToInt(mCalculatedSize.y)));
            }
        }
        NGUIText.bitmapFont = null;
        NGUIText.dynamicFont = null;
        NGUIText.ignoreEncodings = null;
    }

    // Sets NGUIText's state from this label (size, spacing, region, encoding, text images).
    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.fontStyle = mFontStyle;
        NGUIText.rectWidth = mWidth;
        NGUIText.rectHeight = mHeight;
        NGUIText.regionWidth = mWidth;
        NGUIText.regionHeight = mHeight;
        NGUIText.gradient = mApplyGradient;
        NGUIText.gradientTop = mGradientTop;
        NGUIText.gradientBottom = mGradientBottom;
        NGUIText.encoding = mEncoding;
        NGUIText.premultiply = false;
        NGUIText.symbolStyle = mSymbols;
        NGUIText.maxLines = mMaxLineCount;
        NGUIText.spacingX = effectiveSpacingX;
        NGUIText.spacingY = effectiveSpacingY;
        NGUIText.fontScale = 1f;
        NGUIText.bitmapFont = mFont;
        NGUIText.dynamicFont = mTrueTypeFont;
        NGUIText.alignment = mAlignment == NGUIText.Alignment.Automatic ? NGUIText.Alignment.Left : mAlignment;
        NGUIText.ignoreEncodings = ignoreEncodings;
        NGUIText.textImages = new List<TextImage>(mTextImages);
        NGUIText.Update();
    }

    // Moves printed positions (from the label's top-left) into the label's local space.
    public Vector2 ApplyOffset(List<Vector3> verts, int start)
    {
        Vector2 po = pivotOffset;
        float fx = Mathf.Round(Mathf.Lerp(0f, -mWidth, po.x));
        float fy = Mathf.Round(Mathf.Lerp(mHeight, 0f, po.y) + Mathf.Lerp(mCalculatedSize.y - mHeight, 0f, po.y));
        for (int i = start; i < verts.Count; i++) verts[i] = new Vector3(verts[i].x + fx, verts[i].y + fy, verts[i].z);
        return new Vector2(fx, fy);
    }

    /// <summary>
    /// These return 0 or do nothing here. NGUI's CalculateOffsetToFit works out how many leading
    /// characters to skip so the text fits, and the SetCurrent methods copy the current progress
    /// bar, slider or popup value into the label's text.
    /// </summary>
    public int CalculateOffsetToFit(string text) { return 0; }
    public void SetCurrentProgress() { }
    public void SetCurrentPercent() { }
    public void SetCurrentSelection() { }

    public bool Wrap(string text, out string final) { return Wrap(text, out final, 1000000); }

    public bool Wrap(string text, out string final, int height)
    {
        UpdateNGUIText();
        NGUIText.rectHeight = height;
        bool ok = NGUIText.WrapText(text, out final);
        NGUIText.bitmapFont = null;
        NGUIText.dynamicFont = null;
        return ok;
    }

    public void AssumeNaturalSize() { ProcessText(); mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(mCalculatedSize.x)); mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(mCalculatedSize.y)); }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mOverflow == Overflow.ResizeFreely) AssumeNaturalSize();
    }

    /// <summary>
    /// No glyph positions exist in this stub, so any position gives index 0 and no word or URL.
    /// NGUI looks up the printed characters under the given point.
    /// </summary>
    public int GetCharacterIndexAtPosition(Vector3 worldPos, bool precise) { return 0; }
    public int GetCharacterIndexAtPosition(Vector2 localPos, bool precise) { return 0; }
    public string GetWordAtPosition(Vector3 worldPos) { return null; }
    public string GetUrlAtPosition(Vector3 worldPos) { return null; }

    protected override void OnEnable() { base.OnEnable(); mShouldBeProcessed = true; }
    protected override void OnInit() { base.OnInit(); }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum AdvancedType { Invisible, Sliced, Tiled }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
    [SerializeField, Range(0f, 1f)] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert = false;
    [SerializeField] protected Flip mFlip = Flip.Nothing;
    [SerializeField] protected bool mApplyGradient = false;
    [SerializeField] protected Color mGradientTop = Color.white;
    [SerializeField] protected Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

    public AdvancedType centerType = AdvancedType.Sliced;
    public AdvancedType leftType = AdvancedType.Sliced;
    public AdvancedType rightType = AdvancedType.Sliced;
    public AdvancedType bottomType = AdvancedType.Sliced;
    public AdvancedType topType = AdvancedType.Sliced;

    public virtual Type type { get { return mType; } set { mType = value; } }
    public Flip flip { get { return mFlip; } set { mFlip = value; } }
    public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    public bool invert { get { return mInvert; } set { mInvert = value; } }
    public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
    public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
    public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
    public bool hasBorder { get { Vector4 b = border; return b.x != 0f || b.y != 0f || b.z != 0f || b.w != 0f; } }
    public virtual bool premultipliedAlpha { get { return false; } }
    public virtual float pixelSize { get { return 1f; } }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x = 0;
    public int y = 0;
    public int width = 0;
    public int height = 0;
    public int borderLeft = 0;
    public int borderRight = 0;
    public int borderTop = 0;
    public int borderBottom = 0;
    public int paddingLeft = 0;
    public int paddingRight = 0;
    public int paddingTop = 0;
    public int paddingBottom = 0;

    public bool hasBorder { get { return (borderLeft | borderRight | borderTop | borderBottom) != 0; } }
    public bool hasPadding { get { return (paddingLeft | paddingRight | paddingTop | paddingBottom) != 0; } }

    public void SetRect(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public void SetPadding(int left, int bottom, int right, int top) { paddingLeft = left; paddingBottom = bottom; paddingRight = right; paddingTop = top; }
    public void SetBorder(int left, int bottom, int right, int top) { borderLeft = left; borderBottom = bottom; borderRight = right; borderTop = top; }

    public void CopyFrom(UISpriteData sd)
    {
        name = sd.name; x = sd.x; y = sd.y; width = sd.width; height = sd.height;
        borderLeft = sd.borderLeft; borderRight = sd.borderRight; borderTop = sd.borderTop; borderBottom = sd.borderBottom;
        paddingLeft = sd.paddingLeft; paddingRight = sd.paddingRight; paddingTop = sd.paddingTop; paddingBottom = sd.paddingBottom;
    }

    public void CopyBorderFrom(UISpriteData sd) { borderLeft = sd.borderLeft; borderRight = sd.borderRight; borderTop = sd.borderTop; borderBottom = sd.borderBottom; }
}

public class UIAtlas : MonoBehaviour
{
    public enum Coordinates { Pixels, TexCoords }

    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] float mPixelSize = 1f;
    [SerializeField] UIAtlas mReplacement;

    public Material spriteMaterial { get { return mReplacement != null ? mReplacement.spriteMaterial : material; } set { material = value; } }
    /// <summary>
    /// Always false here. NGUI reads premultiplied alpha from the atlas material's shader.
    /// </summary>
    public bool premultipliedAlpha { get { return false; } }
    public List<UISpriteData> spriteList { get { return mReplacement != null ? mReplacement.spriteList : mSprites; } set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value; } }
    public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }
    public float pixelSize { get { return mReplacement != null ? mReplacement.pixelSize : mPixelSize; } set { mPixelSize = value; } }
    public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value != this ? value : null; } }

    public UISpriteData GetSprite(string name)
    {
        if (mReplacement != null) return mReplacement.GetSprite(name);
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData s in mSprites) if (s != null && s.name == name) return s;
        return null;
    }

    /// <summary>
    /// Returns the first sprite whose name starts with the prefix, unlike NGUI, which picks one of
    /// the matches at random.
    /// </summary>
    public string GetRandomSprite(string startsWith) { foreach (UISpriteData s in spriteList) if (s.name.StartsWith(startsWith)) return s.name; return null; }
    public void MarkSpriteListAsChanged() { }
    public void SortAlphabetically() { mSprites.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); }

    public BetterList<string> GetListOfSprites()
    {
        var list = new BetterList<string>();
        foreach (UISpriteData s in spriteList) if (s != null && !string.IsNullOrEmpty(s.name)) list.Add(s.name);
        return list;
    }

    public BetterList<string> GetListOfSprites(string match)
    {
        var list = new BetterList<string>();
        foreach (UISpriteData s in spriteList) if (s != null && s.name != null && (string.IsNullOrEmpty(match) || s.name.IndexOf(match, StringComparison.OrdinalIgnoreCase) >= 0)) list.Add(s.name);
        return list;
    }

    public void MarkAsChanged() { }

    public static bool CheckIfRelated(UIAtlas a, UIAtlas b) { return a != null && b != null && (a == b || a.replacement == b || b.replacement == a); }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;
    [SerializeField] bool mFillCenter = true;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { if (mAtlas != value) { mAtlas = value; mChanged = true; } }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { if (mSpriteName != value) { mSpriteName = value; mChanged = true; } }
    }

    public bool isValid { get { return GetAtlasSprite() != null; } }
    public bool fillCenter { get { return mFillCenter; } set { mFillCenter = value; } }
    public bool applyGradientSprite { get { return mApplyGradient; } }
    public override Material material { get { return mMat != null ? mMat : (mAtlas != null ? mAtlas.spriteMaterial : null); } set { mMat = value; } }
    public override Texture mainTexture { get { Material m = material; return m != null ? m.mainTexture : null; } set { } }

    public override Vector4 border
    {
        get
        {
            UISpriteData sp = GetAtlasSprite();
            return sp == null ? base.border : new Vector4(sp.borderLeft, sp.borderBottom, sp.borderRight, sp.borderTop);
        }
    }

    public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }
    public UISpriteData GetSprite(string spriteName) { return mAtlas != null ? mAtlas.GetSprite(spriteName) : null; }

    public void SetAtlasSprite(UISpriteData sp) { mSpriteName = sp != null ? sp.name : null; mChanged = true; }

    /// <summary>
    /// The size comes from the raw sprite width and height plus padding. UISprite does not override
    /// pixelSize, so it stays 1, and NGUI's scaling by the atlas pixel size and rounding odd sizes
    /// up to even do not happen here. For example, a 31x20 sprite with no padding gives 31x20.
    /// </summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sp = GetAtlasSprite();
        if (sp == null) return;
        if (type == Type.Simple || type == Type.Filled || !sp.hasBorder)
        {
            int w = sp.width + sp.paddingLeft + sp.paddingRight;
            int h = sp.height + sp.paddingTop + sp.paddingBottom;
            if (w > 0 && h > 0) SetDimensions(w, h);
        }
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
    [SerializeField] Texture mTexture;
    [SerializeField] Shader mShader;
    [SerializeField] Vector4 mBorder = Vector4.zero;
    [SerializeField] bool mFixedAspect = false;

    public override Texture mainTexture
    {
        get { if (mTexture != null) return mTexture; return mMat != null ? mMat.mainTexture : null; }
        set { if (mTexture != value) { mTexture = value; mChanged = true; } }
    }

    public override Material material { get { return mMat; } set { if (mMat != value) { mMat = value; mChanged = true; } } }
    public override Shader shader { get { if (mMat != null) return mMat.shader; if (mShader == null) mShader = Shader.Find("Unlit/Transparent Colored"); return mShader; } set { mShader = value; } }
    public override Vector4 border { get { return mBorder; } set { mBorder = value; } }
    public Rect uvRect { get { return mRect; } set { mRect = value; mChanged = true; } }
    public bool fixedAspect { get { return mFixedAspect; } set { mFixedAspect = value; } }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex == null) return;
        int w = Mathf.RoundToInt(tex.width * uvRect.width), h = Mathf.RoundToInt(tex.height * uvRect.height);
        if (w > 0 && h > 0) SetDimensions(w, h);
    }
}

public class UIFont : MonoBehaviour
{
    [SerializeField] Material mMat;
    [SerializeField] int mDefaultSize = 16;
    [SerializeField] Font mDynamicFont;
    [SerializeField] UIFont mReplacement;
    [SerializeField] UIAtlas mAtlas;

    public Material material { get { return mReplacement != null ? mReplacement.material : mMat; } set { mMat = value; } }
    public int defaultSize { get { return mReplacement != null ? mReplacement.defaultSize : mDefaultSize; } set { mDefaultSize = value; } }
    public Font dynamicFont { get { return mReplacement != null ? mReplacement.dynamicFont : mDynamicFont; } set { mDynamicFont = value; } }
    public bool isDynamic { get { return dynamicFont != null; } }
    public UIFont replacement { get { return mReplacement; } set { mReplacement = value != this ? value : null; } }
    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public Texture texture { get { return material != null ? material.mainTexture : null; } }
    public int texWidth { get { return texture != null ? texture.width : 1; } }
    public int texHeight { get { return texture != null ? texture.height : 1; } }
    public void MarkAsChanged() { }
}

public class UIGeometry
{
    public delegate void OnCustomWrite(List<Vector3> v, List<Vector2> u, List<Color> c, List<Vector3> n, List<Vector4> t, List<Vector4> u2);

    public List<Vector3> verts = new List<Vector3>();
    public List<Vector2> uvs = new List<Vector2>();
    public List<Color> cols = new List<Color>();
    public OnCustomWrite onCustomWrite;

    public bool hasVertices { get { return verts.Count > 0; } }
    public bool hasTransformed { get { return verts.Count > 0; } }

    public void Clear() { verts.Clear(); uvs.Clear(); cols.Clear(); }
    /// <summary>
    /// No transform is applied in this stub, so WriteToBuffers copies the vertices in widget space.
    /// NGUI converts them to panel space here and writes the converted copies.
    /// </summary>
    public void ApplyTransform(Matrix4x4 widgetToPanel, bool generateNormals = true) { }
    public void WriteToBuffers(List<Vector3> v, List<Vector2> u, List<Color> c, List<Vector3> n, List<Vector4> t, List<Vector4> u2)
    {
        v.AddRange(verts); u.AddRange(uvs); c.AddRange(cols);
        onCustomWrite?.Invoke(v, u, c, n, t, u2);
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
    public enum ShadowMode { None, Receive, CastAndReceive }
    public delegate void OnRenderCallback(Material mat);

    public static List<UIDrawCall> list { get; } = new List<UIDrawCall>();
    public static List<UIDrawCall> activeList { get { return list; } }
    public static List<UIDrawCall> inactiveList { get; } = new List<UIDrawCall>();

    public int widgetCount = 0;
    public int depthStart = int.MaxValue;
    public int depthEnd = int.MinValue;
    public UIPanel manager;
    public UIPanel panel;
    public Texture2D clipTexture;
    public bool alwaysOnScreen = false;
    public bool isDirty = false;
    public OnRenderCallback onRender;

    public int renderQueue { get; set; }
    public int sortingOrder { get; set; }
    public string sortingLayerName { get; set; }
    public int finalRenderQueue { get { return renderQueue; } }
    public Material baseMaterial { get; set; }
    public Material dynamicMaterial { get { return baseMaterial; } }
    public Texture mainTexture { get; set; }
    public Shader shader { get; set; }
    public int triangles { get { return 0; } }
    public bool isClipped { get { return false; } }

    public static void ClearAll() { list.Clear(); inactiveList.Clear(); }
    public static void ReleaseAll() { ClearAll(); }
    public static void ReleaseInactive() { inactiveList.Clear(); }
    /// <summary>
    /// Always 0 here. NGUI counts the draw calls managed by the given panel.
    /// </summary>
    public static int Count(UIPanel panel) { return 0; }
    public static void Destroy(UIDrawCall dc) { if (dc != null) { list.Remove(dc); Object.Destroy(dc.gameObject); } }
}

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[0];
    public int size = 0;

    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

    public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

    public void Add(T item)
    {
        if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, size * 2));
        buffer[size++] = item;
    }

    public void Insert(int index, T item)
    {
        Add(item);
        for (int i = size - 1; i > index; i--) buffer[i] = buffer[i - 1];
        buffer[index] = item;
    }

    public bool Contains(T item) { return IndexOf(item) >= 0; }
    public int IndexOf(T item) { for (int i = 0; i < size; i++) if (Equals(buffer[i], item)) return i; return -1; }
    public bool Remove(T item) { int i = IndexOf(item); if (i < 0) return false; RemoveAt(i); return true; }
    /// <summary>
    /// There is no bounds check here. An index at or past size still decrements size and clears the
    /// last item, and a negative index throws. NGUI's BetterList ignores an index outside the
    /// range.
    /// </summary>
    public void RemoveAt(int index) { for (int i = index; i < size - 1; i++) buffer[i] = buffer[i + 1]; buffer[--size] = default(T); }
    public T Pop() { if (size == 0) return default(T); T v = buffer[--size]; buffer[size] = default(T); return v; }
    public void Clear() { size = 0; }
    public void Release() { size = 0; buffer = new T[0]; }
    public T[] ToArray() { var a = new T[size]; Array.Copy(buffer, a, size); return a; }
    public void Sort(Comparison<T> comparer) { Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer)); }
}
