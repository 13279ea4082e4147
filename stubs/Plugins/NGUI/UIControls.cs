// Stand-in for NGUI (Tasharen Entertainment): buttons, toggles, sliders/progress bars/scroll bars, inputs, popup lists,
// text lists and the typewriter effect. Taps arrive as NGUI messages (OnClick, OnPress, ...) sent by UICamera.Notify.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;

    [NonSerialized] protected Color mStartingColor;
    [NonSerialized] protected Color mDefaultColor;
    [NonSerialized] protected bool mInitDone = false;
    [NonSerialized] protected UIWidget mWidget;
    [NonSerialized] protected State mState = State.Normal;

    public State state { get { return mState; } set { SetState(value, false); } }

    public Color defaultColor
    {
        get { if (!mInitDone) OnInit(); return mDefaultColor; }
        set
        {
            if (!mInitDone) OnInit();
            mDefaultColor = value;
            State st = mState;
            mState = State.Disabled;
            SetState(st, false);
        }
    }

    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

    public void ResetDefaultColor() { defaultColor = mStartingColor; }
    public void CacheDefaultColor() { if (!mInitDone) OnInit(); }

    protected virtual void Awake() { if (!mInitDone) OnInit(); }

    protected virtual void Start()
    {
        if (!mInitDone) OnInit();
        if (!isEnabled) SetState(State.Disabled, true);
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        mWidget = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
        if (mWidget != null)
        {
            mDefaultColor = mWidget.color;
            mStartingColor = mDefaultColor;
        }
    }

    protected virtual void OnEnable()
    {
        if (mInitDone) OnHover(UICamera.IsHighlighted(gameObject));
    }

    protected virtual void OnDisable()
    {
        if (mInitDone && mState != State.Normal) SetState(State.Normal, true);
    }

    protected virtual void OnHover(bool isOver)
    {
        if (isEnabled && mInitDone && tweenTarget != null && mState != State.Pressed) SetState(isOver ? State.Hover : State.Normal, false);
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!isEnabled || tweenTarget == null) return;
        if (isPressed) SetState(State.Pressed, false);
        else SetState(UICamera.IsHighlighted(gameObject) ? State.Hover : State.Normal, false);
    }

    protected virtual void OnDragOver() { if (isEnabled && tweenTarget != null) SetState(State.Pressed, false); }
    protected virtual void OnDragOut() { if (isEnabled && tweenTarget != null) SetState(State.Normal, false); }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        if (mState != state)
        {
            mState = state;
            UpdateColor(instant);
        }
    }

    /// <summary>
    /// The widget's color changes at once in this stub, with no tween, and both instant and
    /// duration are ignored; NGUI tweens the color over duration unless the change is instant.
    /// </summary>
    public void UpdateColor(bool instant)
    {
        if (mWidget == null) return;
        switch (mState)
        {
            case State.Hover: mWidget.color = hover; break;
            case State.Pressed: mWidget.color = pressed; break;
            case State.Disabled: mWidget.color = disabledColor; break;
            default: mWidget.color = mDefaultColor; break;
        }
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public bool dragHighlight = false;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    public bool pixelSnap = false;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [NonSerialized] UISprite mSprite;
    [NonSerialized] string mNormalSprite;
    [NonSerialized] bool mColliderFlag = true;

    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            if (col != null) return col.enabled;
            Collider2D c2d = GetComponent<Collider2D>();
            if (c2d != null) return c2d.enabled;
            return mColliderFlag;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = GetComponent<Collider>();
            Collider2D c2d = GetComponent<Collider2D>();
            if (col != null) col.enabled = value;
            else if (c2d != null) c2d.enabled = value;
            else mColliderFlag = value;
            if (!enabled && value) enabled = true;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    public string normalSprite
    {
        get { if (!mInitDone) OnInit(); return mNormalSprite; }
        set
        {
            if (!mInitDone) OnInit();
            if (mSprite != null && !string.IsNullOrEmpty(mNormalSprite) && mNormalSprite == mSprite.spriteName)
            {
                mNormalSprite = value;
                SetSprite(value);
            }
            else
            {
                mNormalSprite = value;
                if (mState == State.Normal) SetSprite(value);
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = mWidget as UISprite;
        if (mSprite != null) mNormalSprite = mSprite.spriteName;
    }

    protected override void OnEnable()
    {
        if (isEnabled) { if (mInitDone) OnHover(UICamera.hoveredObject == gameObject); }
        else SetState(State.Disabled, true);
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            try { EventDelegate.Execute(onClick); }
            finally { current = null; }
        }
    }

    public override void SetState(State state, bool immediate)
    {
        base.SetState(state, immediate);
        if (mSprite == null) return;
        switch (state)
        {
            case State.Normal: SetSprite(mNormalSprite); break;
            case State.Hover: SetSprite(string.IsNullOrEmpty(hoverSprite) ? mNormalSprite : hoverSprite); break;
            case State.Pressed: SetSprite(pressedSprite); break;
            case State.Disabled: SetSprite(disabledSprite); break;
        }
    }

    protected void SetSprite(string sp)
    {
        if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
        {
            mSprite.spriteName = sp;
            if (pixelSnap) mSprite.MakePixelPerfect();
        }
    }
}

/// <summary>
/// This stub only holds the settings and never scales anything, unlike NGUI, whose UIButtonScale
/// tweens the target's scale on hover and press.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;
}

public class UIToggle : UIWidgetContainer
{
    public delegate bool Validate(bool choice);

    public static List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group = 0;
    public UIWidget activeSprite;
    public bool invertSpriteState = false;
    public bool startsActive = false;
    public bool instantTween = false;
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [NonSerialized] public Validate validator;

    [NonSerialized] bool mIsActive = true;
    [NonSerialized] bool mStarted = false;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
        }
    }

    public bool isColliderEnabled
    {
        get
        {
            Collider c = GetComponent<Collider>();
            if (c != null) return c.enabled;
            Collider2D b = GetComponent<Collider2D>();
            return b == null || b.enabled;
        }
    }

    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle toggle in list) if (toggle != null && toggle.group == group && toggle.mIsActive) return toggle;
        return null;
    }

    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); }

    public void Start()
    {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        bool instant = instantTween;
        instantTween = true;
        Set(startsActive);
        instantTween = instant;
    }

    protected virtual void OnClick()
    {
        if (enabled && isColliderEnabled) value = !value;
    }

    public void Set(bool state, bool notify = true)
    {
        if (validator != null && !validator(state)) return;
        if (!mStarted)
        {
            mIsActive = state;
            startsActive = state;
            if (activeSprite != null) activeSprite.alpha = invertSpriteState ? (state ? 0f : 1f) : (state ? 1f : 0f);
            return;
        }
        if (mIsActive == state) return;
        if (group != 0 && state)
        {
            for (int i = 0, imax = list.Count; i < imax;)
            {
                UIToggle cb = list[i];
                if (cb != this && cb.group == group) cb.Set(false);
                if (list.Count != imax) { imax = list.Count; i = 0; }
                else ++i;
            }
        }
        mIsActive = state;
        // The alpha of activeSprite is set at once and instantTween has no effect here, unlike
        // NGUI, which fades the sprite in and out with a tween unless instantTween is set.
        if (activeSprite != null) activeSprite.alpha = invertSpriteState ? (state ? 0f : 1f) : (state ? 1f : 0f);
        if (notify && current == null)
        {
            UIToggle tog = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = tog; }
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
    public delegate void OnDragFinished();

    public static UIProgressBar current;

    public OnDragFinished onDragFinished;
    public Transform thumb;
    [SerializeField] protected UIWidget mBG;
    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [NonSerialized] protected bool mStarted = false;

    public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }
    public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }
    public FillDirection fillDirection { get { return mFill; } set { mFill = value; ForceUpdate(); } }
    public bool isHorizontal { get { return mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft; } }
    public bool isInverted { get { return mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom; } }

    public float value
    {
        get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set { Set(value); }
    }

    public float alpha
    {
        get { if (mFG != null) return mFG.alpha; if (mBG != null) return mBG.alpha; return 1f; }
        set { if (mFG != null) mFG.alpha = value; if (mBG != null) mBG.alpha = value; }
    }

    protected void Set(float val, bool notify = true)
    {
        val = Mathf.Clamp01(val);
        if (mValue == val) return;
        float before = value;
        mValue = val;
        if (mStarted && before != value)
        {
            if (notify && NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
            {
                current = this;
                try { EventDelegate.Execute(onChange); }
                finally { current = null; }
            }
        }
        ForceUpdate();
    }

    protected virtual void Start()
    {
        mStarted = true;
        OnStart();
        if (current == null && onChange != null && onChange.Count > 0)
        {
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
        ForceUpdate();
    }

    protected virtual void OnStart() { }

    /// <summary>
    /// This stub only updates the foreground's fill or draw region and leaves thumb where it is,
    /// unlike NGUI, which also moves the thumb to match value.
    /// </summary>
    public virtual void ForceUpdate()
    {
        if (mFG == null) return;
        if (mFG is UIBasicSprite sprite && sprite.type == UIBasicSprite.Type.Filled)
        {
            sprite.fillAmount = value;
            return;
        }
        mFG.drawRegion = isHorizontal
            ? (isInverted ? new Vector4(1f - value, 0f, 1f, 1f) : new Vector4(0f, 0f, value, 1f))
            : (isInverted ? new Vector4(0f, 1f - value, 1f, 1f) : new Vector4(0f, 0f, 1f, value));
    }
}

/// <summary>
/// This stub takes no press or drag input, so its value changes only through code, unlike NGUI's
/// UISlider, which follows drags on the bar.
/// </summary>
public class UISlider : UIProgressBar
{
    public float sliderValue { get { return value; } set { this.value = value; } }
    public UIWidget foreground { get { return mFG; } set { mFG = value; } }
}

public class UIScrollBar : UIProgressBar
{
    [SerializeField] protected float mSize = 1f;

    /// <summary>
    /// barSize is stored and triggers ForceUpdate, but the inherited ForceUpdate here ignores
    /// mSize, unlike NGUI's scroll bar, which sizes the foreground from it.
    /// </summary>
    public float barSize { get { return mSize; } set { float val = Mathf.Clamp01(value); if (mSize != val) { mSize = val; ForceUpdate(); } } }
    public float scrollValue { get { return value; } set { this.value = value; } }
    public UIWidget foreground { get { return mFG; } set { mFG = value; } }
    public UIWidget background { get { return mBG; } set { mBG = value; } }
}

/// <summary>
/// This stub has no per-frame keyboard or IME handling, so text changes only through value, Set or
/// Insert, unlike NGUI's UIInput, which reads typed input while selected.
/// </summary>
public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum OnReturnKey { Default, Submit, NewLine }
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public static UIInput current;
    public static UIInput selection;

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
    public KeyboardType keyboardType = KeyboardType.Default;
    public bool hideInput = false;
    public bool selectAllTextOnFocus = true;
    public bool submitOnUnselect = false;
    public Validation validation = Validation.None;
    public int characterLimit = 0;
    public string savedAs;
    public GameObject selectOnTab;
    public Color activeTextColor = Color.white;
    public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
    public Color selectionColor = new Color(1f, 223f / 255f, 141f / 255f, 0.5f);
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnValidate onValidate;
    [NonSerialized] public bool bStringByteCount = false;

    [SerializeField] protected string mValue;
    [NonSerialized] protected string mDefaultText = "";
    [NonSerialized] protected Color mDefaultColor = Color.white;
    [NonSerialized] protected bool mDoInit = true;
    [NonSerialized] protected int mSelectionStart = 0;
    [NonSerialized] protected int mSelectionEnd = 0;

    public string defaultText
    {
        get { if (mDoInit) Init(); return mDefaultText; }
        set { if (mDoInit) Init(); mDefaultText = value; UpdateLabel(); }
    }

    public Color defaultColor
    {
        get { if (mDoInit) Init(); return mDefaultColor; }
        set { mDefaultColor = value; if (!isSelected) UpdateLabel(); }
    }

    public bool inputShouldBeHidden { get { return hideInput && label != null && !label.multiLine && inputType != InputType.Password; } }

    public string value
    {
        get { if (mDoInit) Init(); return mValue ?? ""; }
        set { Set(value); }
    }

    public string text { get { return value; } set { this.value = value; } }
    public bool selected { get { return isSelected; } set { isSelected = value; } }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (!value) { if (isSelected) UICamera.selectedObject = null; }
            else UICamera.selectedObject = gameObject;
        }
    }

    public int cursorPosition { get { return isSelected ? mSelectionEnd : value.Length; } set { mSelectionEnd = Mathf.Clamp(value, 0, this.value.Length); } }
    public int selectionStart { get { return isSelected ? mSelectionStart : value.Length; } set { mSelectionStart = Mathf.Clamp(value, 0, this.value.Length); } }
    public int selectionEnd { get { return isSelected ? mSelectionEnd : value.Length; } set { mSelectionEnd = Mathf.Clamp(value, 0, this.value.Length); } }
    /// <summary>
    /// caret is always null in this stub, unlike NGUI, which returns the caret texture it creates
    /// while the input is selected.
    /// </summary>
    public UITexture caret { get { return null; } }

    public void Set(string value, bool notify = true)
    {
        if (mDoInit) Init();
        if (value == this.value) return;
        value = Validate(value);
        if (mValue != value)
        {
            mValue = value;
            mSelectionStart = mSelectionEnd = mValue.Length;
            SaveToPlayerPrefs(mValue);
            UpdateLabel();
            if (notify) ExecuteOnChange();
        }
        else SaveToPlayerPrefs(mValue);
    }

    protected void Init()
    {
        if (!mDoInit) return;
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (label == null) return;
        mDoInit = false;
        mDefaultText = label.text;
        mDefaultColor = label.color;
        if (mValue == null) mValue = "";
        UpdateLabel();
    }

    protected virtual void Start()
    {
        if (selectOnTab != null) { }
        if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs);
        else if (mValue != null) value = mValue.Replace("\\n", "\n");
        Init();
    }

    public string Validate(string val)
    {
        if (string.IsNullOrEmpty(val)) return "";
        var sb = new StringBuilder(val.Length);
        int bytes = 0;
        for (int i = 0; i < val.Length; ++i)
        {
            char c = val[i];
            if (onValidate != null) c = onValidate(sb.ToString(), sb.Length, c);
            else if (validation != Validation.None) c = Validate(sb.ToString(), sb.Length, c);
            if (c == 0) continue;
            if (characterLimit > 0 && bStringByteCount)
            {
                int size = USEncoder.ToEncoding.Is2Byte(c) ? 2 : 1;
                if (bytes + size > characterLimit) break;
                bytes += size;
            }
            sb.Append(c);
        }
        if (characterLimit > 0 && !bStringByteCount && sb.Length > characterLimit) return sb.ToString(0, characterLimit);
        return sb.ToString();
    }

    protected char Validate(string text, int pos, char ch)
    {
        if (validation == Validation.None || !enabled) return ch;
        if (validation == Validation.Integer)
        {
            if (ch >= '0' && ch <= '9') return ch;
            if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
        }
        else if (validation == Validation.Float)
        {
            if (ch >= '0' && ch <= '9') return ch;
            if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
            if (ch == '.' && !text.Contains(".")) return ch;
        }
        else if (validation == Validation.Alphanumeric)
        {
            if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
        }
        else if (validation == Validation.Username)
        {
            if (ch >= 'A' && ch <= 'Z') return (char)(ch - 'A' + 'a');
            if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
        }
        else if (validation == Validation.Filename)
        {
            if (ch == ':' || ch == '/' || ch == '\\' || ch == '<' || ch == '>' || ch == '|' || ch == '^' || ch == '*' || ch == ';' || ch == '"' || ch == '`' || ch == '\t' || ch == '\n') return (char)0;
            return ch;
        }
        else if (validation == Validation.Name)
        {
            char lastChar = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ';
            if (ch >= 'a' && ch <= 'z') return lastChar == ' ' ? (char)(ch - 'a' + 'A') : ch;
            if (ch >= 'A' && ch <= 'Z') return lastChar != ' ' && lastChar != '\'' ? (char)(ch - 'A' + 'a') : ch;
            if (ch == '\'' && lastChar != ' ' && lastChar != '\'' && !text.Contains("'")) return ch;
            if (ch == ' ' && lastChar != ' ' && lastChar != '\'') return ch;
        }
        return (char)0;
    }

    public void Submit()
    {
        if (!NGUITools.GetActive(this)) return;
        mValue = value;
        if (current == null)
        {
            current = this;
            try { EventDelegate.Execute(onSubmit); }
            finally { current = null; }
        }
        SaveToPlayerPrefs(mValue);
    }

    public void UpdateLabel()
    {
        if (label == null) return;
        if (mDoInit) { Init(); return; }
        string fullText = mValue ?? "";
        bool isEmpty = string.IsNullOrEmpty(fullText);
        bool sel = isSelected;
        label.color = isEmpty && !sel ? mDefaultColor : activeTextColor;
        string processed;
        if (isEmpty) processed = sel ? "" : mDefaultText;
        else if (inputType == InputType.Password) processed = new string('*', fullText.Length);
        else processed = fullText;
        label.text = processed;
    }

    public void RemoveFocus() { isSelected = false; }
    public void SaveValue() { SaveToPlayerPrefs(mValue); }
    public void LoadValue() { if (!string.IsNullOrEmpty(savedAs)) value = PlayerPrefs.GetString(savedAs, ""); }

    protected void SaveToPlayerPrefs(string val)
    {
        if (string.IsNullOrEmpty(savedAs)) return;
        if (string.IsNullOrEmpty(val)) PlayerPrefs.DeleteKey(savedAs);
        else PlayerPrefs.SetString(savedAs, val);
    }

    public virtual void Insert(string text)
    {
        string v = value;
        int start = Mathf.Clamp(Mathf.Min(mSelectionStart, mSelectionEnd), 0, v.Length);
        int end = Mathf.Clamp(Mathf.Max(mSelectionStart, mSelectionEnd), 0, v.Length);
        Set(v.Substring(0, start) + text + v.Substring(end));
    }

    protected void ExecuteOnChange()
    {
        if (current == null && EventDelegate.IsValid(onChange))
        {
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }

    protected virtual void OnSelect(bool isSelected)
    {
        if (isSelected)
        {
            if (mDoInit) Init();
            selection = this;
            mSelectionStart = selectAllTextOnFocus ? 0 : value.Length;
            mSelectionEnd = value.Length;
            UpdateLabel();
        }
        else if (selection == this)
        {
            selection = null;
            if (submitOnUnselect) Submit();
            UpdateLabel();
        }
    }

    protected virtual void OnDisable() { if (selection == this) { selection = null; UpdateLabel(); } }
}

public class UIPopupList : UIWidgetContainer
{
    public enum Position { Auto, Above, Below }
    public enum Selection { OnPress, OnClick }
    public enum OpenOn { ClickOrTap, RightClick, DoubleClick, Manual }
    public delegate void LegacyEvent(string val);

    public static UIPopupList current;
    public static bool isOpen { get { return current != null && mOpen; } }
    static bool mOpen;

    public UIAtlas atlas;
    public UIFont bitmapFont;
    public Font trueTypeFont;
    public int fontSize = 16;
    public string backgroundSprite;
    public string highlightSprite;
    public Position position = Position.Auto;
    public Selection selection = Selection.OnPress;
    public NGUIText.Alignment alignment = NGUIText.Alignment.Left;
    public OpenOn openOn = OpenOn.ClickOrTap;
    public List<string> items = new List<string>();
    public List<object> itemData = new List<object>();
    public bool isAnimated = true;
    public bool isLocalized = false;
    public UILabel textLabel;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mSelectedItem;
    [NonSerialized] bool mStarted;

    public string value { get { return mSelectedItem; } set { Set(value); } }

    public object data
    {
        get
        {
            int index = items.IndexOf(mSelectedItem);
            return index > -1 && index < itemData.Count ? itemData[index] : null;
        }
    }

    public bool isColliderEnabled { get { Collider c = GetComponent<Collider>(); if (c != null) return c.enabled; Collider2D b = GetComponent<Collider2D>(); return b == null || b.enabled; } }

    public void Set(string value, bool notify = true)
    {
        if (mSelectedItem == value) return;
        mSelectedItem = value;
        if (mSelectedItem == null) return;
        if (textLabel != null) textLabel.text = mSelectedItem;
        if (notify) TriggerCallbacks();
    }

    public virtual void Clear() { items.Clear(); itemData.Clear(); }
    public virtual void AddItem(string text) { items.Add(text); itemData.Add(text); }
    public virtual void AddItem(string text, object data) { items.Add(text); itemData.Add(data); }

    public virtual void RemoveItem(string text)
    {
        int index = items.IndexOf(text);
        if (index == -1) return;
        items.RemoveAt(index);
        if (index < itemData.Count) itemData.RemoveAt(index);
    }

    public virtual void RemoveItemByData(object data)
    {
        int index = itemData.IndexOf(data);
        if (index == -1) return;
        itemData.RemoveAt(index);
        if (index < items.Count) items.RemoveAt(index);
    }

    protected void TriggerCallbacks()
    {
        if (current == this) return;
        UIPopupList old = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = old; }
    }

    protected virtual void Start()
    {
        mStarted = true;
        if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0) mSelectedItem = items[0];
        if (!string.IsNullOrEmpty(mSelectedItem)) { if (textLabel != null) textLabel.text = mSelectedItem; TriggerCallbacks(); }
    }

    protected virtual void OnClick() { if (openOn == OpenOn.ClickOrTap) Show(); }

    internal static void ResetStatics() { current = null; mOpen = false; }

    /// <summary>
    /// Show only marks this list as current and open and builds no popup with items to pick from,
    /// unlike NGUI, which creates the drop-down on screen.
    /// </summary>
    public virtual void Show() { if (enabled && NGUITools.GetActive(gameObject)) { current = this; mOpen = true; } }
    public virtual void Close() { mOpen = false; if (current == this) current = null; }
    public static void Close(bool instant) { mOpen = false; current = null; }
}

public class UITextList : MonoBehaviour
{
    public enum Style { Text, Chat }

    public UILabel textLabel;
    public UIProgressBar scrollBar;
    public Style style = Style.Text;
    public int paragraphHistory = 100;

    [NonSerialized] protected readonly List<string> mParagraphs = new List<string>();
    [NonSerialized] protected float mScroll = 0f;

    public bool isValid { get { return textLabel != null; } }
    public List<string> paragraphs { get { return mParagraphs; } }

    public float scrollValue
    {
        get { return mScroll; }
        set { mScroll = Mathf.Clamp01(value); if (scrollBar != null) scrollBar.value = mScroll; }
    }

    public void Clear()
    {
        mParagraphs.Clear();
        UpdateVisibleText();
    }

    public void Add(string text)
    {
        if (style == Style.Chat) mParagraphs.Insert(0, text); else mParagraphs.Add(text);
        while (mParagraphs.Count > paragraphHistory)
        {
            if (style == Style.Chat) mParagraphs.RemoveAt(mParagraphs.Count - 1); else mParagraphs.RemoveAt(0);
        }
        UpdateVisibleText();
    }

    public void Rebuild() { UpdateVisibleText(); }
    public void Scroll(float val) { scrollValue = mScroll - val * 0.1f; }

    protected virtual void Start()
    {
        if (textLabel == null) textLabel = GetComponentInChildren<UILabel>();
        UpdateVisibleText();
    }

    /// <summary>
    /// All paragraphs are joined into the label whole, with no wrapping to the label's width and no
    /// scrolling window, and scrollValue never changes which lines are shown, unlike NGUI's
    /// UITextList.
    /// </summary>
    protected void UpdateVisibleText()
    {
        if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
    }
}

// Reveals its UILabel's text over (virtual) time. Project extension: a "[w]" in the text stops the reveal there (IsTapWait)
// until the game clears IsTapWait; FinishOrTapWait() jumps to the next such stop, or to the end.
public class TypewriterEffect : MonoBehaviour
{
    public const string TapWaitMarker = "[w]";
    public static TypewriterEffect current;

    public int charsPerSecond = 20;
    /// <summary>
    /// fadeInTime is never read here, so revealed characters appear at full alpha, unlike NGUI,
    /// which fades each new character in over this time.
    /// </summary>
    public float fadeInTime = 0f;
    public float delayOnPeriod = 0f;
    public float delayOnNewLine = 0f;
    public UIScrollView scrollView;
    public bool keepFullDimensions = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [NonSerialized] UILabel mLabel;
    [NonSerialized] string mFullText = "";
    [NonSerialized] int mCurrentOffset = 0;
    [NonSerialized] float mNextChar = 0f;
    [NonSerialized] bool mReset = true;
    [NonSerialized] bool mActive = false;
    [NonSerialized] bool mTapWait = false;
    [NonSerialized] readonly List<int> mTapWaits = new List<int>();

    public bool isActive { get { return mActive; } }
    public int CurrentOffset { get { return mCurrentOffset; } }
    public string fullText { get { return mFullText; } }

    public bool IsTapWait
    {
        get { return mTapWait; }
        set { if (mTapWait && !value) mNextChar = RealTime.time; mTapWait = value; }
    }

    public void ResetToBeginning()
    {
        Finish();
        mReset = true;
        mActive = true;
        mTapWait = false;
        mNextChar = 0f;
        mCurrentOffset = 0;
        Update();
    }

    public void Finish()
    {
        if (!mActive) return;
        mActive = false;
        mTapWait = false;
        if (!mReset)
        {
            mCurrentOffset = mFullText.Length;
            mTapWaits.Clear();
            if (mLabel != null) mLabel.text = mFullText;
        }
        if (keepFullDimensions && scrollView != null) scrollView.UpdatePosition();
        current = this;
        try { EventDelegate.Execute(onFinished); }
        finally { current = null; }
    }

    public void FinishOrTapWait()
    {
        if (!mActive) return;
        if (mReset) Update();
        int next = -1;
        foreach (int p in mTapWaits) if (p > mCurrentOffset) { next = p; break; }
        if (next < 0) { Finish(); return; }
        mCurrentOffset = next;
        mTapWaits.RemoveAll(p => p <= next);
        ShowText();
        mTapWait = true;
    }

    protected virtual void OnEnable() { mReset = true; mActive = true; mTapWait = false; }
    protected virtual void OnDisable() { Finish(); }

    void ShowText()
    {
        if (mLabel == null) return;
        mLabel.text = keepFullDimensions
            ? mFullText.Substring(0, mCurrentOffset) + "[00]" + mFullText.Substring(mCurrentOffset)
            : mFullText.Substring(0, mCurrentOffset);
        if (!keepFullDimensions && scrollView != null) scrollView.UpdatePosition();
    }

    void PrepareText()
    {
        mTapWaits.Clear();
        string text = mLabel.processedText;
        var sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '[' && string.CompareOrdinal(text, i, TapWaitMarker, 0, TapWaitMarker.Length) == 0)
            {
                mTapWaits.Add(sb.Length);
                i += TapWaitMarker.Length - 1;
                continue;
            }
            sb.Append(text[i]);
        }
        mFullText = sb.ToString();
    }

    bool IsSymbol(ref int offset)
    {
        if (mLabel == null || !mLabel.supportEncoding) return false;
        NGUIText.ignoreEncodings = mLabel.ignoreEncodings;
        bool found = NGUIText.ParseSymbol(mFullText, ref offset);
        NGUIText.ignoreEncodings = null;
        return found;
    }

    protected virtual void Update()
    {
        if (!mActive) return;
        if (mReset)
        {
            mCurrentOffset = 0;
            mReset = false;
            mLabel = GetComponent<UILabel>();
            if (mLabel == null) { mActive = false; return; }
            PrepareText();
            if (keepFullDimensions && scrollView != null) scrollView.UpdatePosition();
        }
        if (string.IsNullOrEmpty(mFullText)) { Finish(); return; }
        if (mTapWait) return;

        while (mCurrentOffset < mFullText.Length && mNextChar <= RealTime.time)
        {
            int lastOffset = mCurrentOffset;
            charsPerSecond = Mathf.Max(1, charsPerSecond);
            while (mCurrentOffset < mFullText.Length && IsSymbol(ref mCurrentOffset)) { }
            ++mCurrentOffset;
            if (mCurrentOffset > mFullText.Length) mCurrentOffset = mFullText.Length;

            float delay = 1f / charsPerSecond;
            char c = lastOffset < mFullText.Length ? mFullText[lastOffset] : '\n';
            if (c == '\n') delay += delayOnNewLine;
            else if (lastOffset + 1 == mFullText.Length || mFullText[lastOffset + 1] <= ' ')
            {
                if (c == '.')
                {
                    if (lastOffset + 2 < mFullText.Length && mFullText[lastOffset + 1] == '.' && mFullText[lastOffset + 2] == '.') delay += delayOnPeriod * 3f;
                    else delay += delayOnPeriod;
                }
                else if (c == '!' || c == '?' || c == '。' || c == '！' || c == '？') delay += delayOnPeriod;
            }
            if (mNextChar == 0f) mNextChar = RealTime.time + delay;
            else mNextChar += delay;
            ShowText();

            if (mTapWaits.Count > 0 && mCurrentOffset >= mTapWaits[0] && mCurrentOffset < mFullText.Length)
            {
                mTapWaits.RemoveAt(0);
                mTapWait = true;
                return;
            }
        }

        if (mCurrentOffset >= mFullText.Length)
        {
            mLabel.text = mFullText;
            mActive = false;
            current = this;
            try { EventDelegate.Execute(onFinished); }
            finally { current = null; }
        }
    }
}
