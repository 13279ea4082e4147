// Stand-in for NGUI (Tasharen Entertainment): NGUITools, NGUIMath, NGUIText (helpers), RealTime and message dispatch.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class NGUITools
{
    /// <summary>
    /// A plain property starting at 1 in this stub, unlike NGUI, which keeps the volume in
    /// PlayerPrefs across runs.
    /// </summary>
    public static float soundVolume { get; set; } = 1f;
    public static bool fileAccess { get { return true; } }
    public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }
    /// <summary>
    /// Only stores the string in this stub, whereas NGUI reads and writes the system clipboard.
    /// </summary>
    public static string clipboard { get; set; }

    // Sends a message to every enabled MonoBehaviour of an active GameObject (whatever the method's access).
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            if (mb == null || !mb.enabled) continue;
            MethodInfo m = FindMessage(mb.GetType(), funcName, obj);
            if (m == null) continue;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { obj };
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            if (go == null || !go.activeInHierarchy) break;
        }
    }

    static readonly Dictionary<(Type, string, Type), MethodInfo> messageCache = new Dictionary<(Type, string, Type), MethodInfo>();

    static MethodInfo FindMessage(Type type, string name, object arg)
    {
        Type argType = arg?.GetType();
        var key = (type, name, argType);
        if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
        MethodInfo best = null;
        for (Type t = type; t != null && best == null; t = t.BaseType)
        {
            MethodInfo noArg = null;
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) { best = m; break; }
                if (ps.Length == 0) noArg = m;
            }
            if (best == null) best = noArg;
        }
        messageCache[key] = best;
        return best;
    }

    /// <summary>
    /// Plays nothing and returns null in this stub, unlike NGUI, which plays the clip through an
    /// AudioSource and returns it.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip) { return null; }
    public static AudioSource PlaySound(AudioClip clip, float volume) { return null; }
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch) { return null; }

    public static int RandomRange(int min, int max) { return min == max ? min : UnityEngine.Random.Range(min, max + 1); }

    public static string GetHierarchy(GameObject obj)
    {
        if (obj == null) return "";
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "\\" + path;
        return path;
    }

    /// <summary>
    /// When no camera renders the layer, this stub returns the first camera found (null when there
    /// is none), where NGUI returns null.
    /// </summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        Camera fallback = null;
        foreach (Camera cam in Object.FindObjectsOfType<Camera>())
        {
            if (fallback == null) fallback = cam;
            if ((cam.cullingMask & mask) != 0) return cam;
        }
        return fallback;
    }

    /// <summary>
    /// Adds no collider in this stub and only resizes an existing one, unlike NGUI, which adds a
    /// collider when go has none.
    /// </summary>
    public static void AddWidgetCollider(GameObject go) { AddWidgetCollider(go, false); }
    public static void AddWidgetCollider(GameObject go, bool considerInactive) { UpdateWidgetCollider(go, considerInactive); }
    public static void UpdateWidgetCollider(GameObject go) { UpdateWidgetCollider(go, false); }
    /// <summary>
    /// With no UIWidget, this stub fits only a BoxCollider2D to the bounds of the child widgets,
    /// while NGUI also fits a 3D BoxCollider.
    /// </summary>
    public static void UpdateWidgetCollider(GameObject go, bool considerInactive)
    {
        if (go == null) return;
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null) { w.ResizeCollider(); return; }
        BoxCollider2D box2 = go.GetComponent<BoxCollider2D>();
        if (box2 != null)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, considerInactive);
            box2.offset = new Vector2(b.center.x, b.center.y);
            box2.size = new Vector2(b.size.x, b.size.y);
        }
    }
    public static void UpdateWidgetCollider(BoxCollider box, bool considerInactive) { if (box != null) UpdateWidgetCollider(box.gameObject, considerInactive); }
    public static void UpdateWidgetCollider(BoxCollider2D box, bool considerInactive) { if (box != null) UpdateWidgetCollider(box.gameObject, considerInactive); }

    public static string GetTypeName<T>() { string s = typeof(T).ToString(); if (s.StartsWith("UI")) s = s.Substring(2); return s; }
    public static string GetTypeName(Object obj) { return obj == null ? "Null" : obj.GetType().Name; }

    public static void SetDirty(Object obj) { }
    public static void SetDirty(Object obj, string undoName) { }

    public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }

    public static GameObject AddChild(GameObject parent, bool undo)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null) return AddChild(parent);
        GameObject go = Object.Instantiate(prefab, parent != null ? parent.transform : null, false);
        go.name = prefab.name;
        if (parent != null)
        {
            Transform t = go.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static GameObject AddChild(Transform parent, GameObject prefab) { return AddChild(parent != null ? parent.gameObject : null, prefab); }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = GetTypeName<T>();
        return go.AddComponent<T>();
    }

    public static T AddChild<T>(GameObject parent, bool undo) where T : Component { return AddChild<T>(parent); }

    public static T AddWidget<T>(GameObject go) where T : UIWidget { return AddWidget<T>(go, CalculateNextDepth(go)); }

    public static T AddWidget<T>(GameObject go, int depth) where T : UIWidget
    {
        GameObject child = AddChild(go);
        child.name = GetTypeName<T>();
        T w = child.AddComponent<T>();
        w.width = 100;
        w.height = 100;
        w.depth = depth;
        return w;
    }

    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        UISprite sp = AddWidget<UISprite>(go);
        sp.atlas = atlas;
        sp.spriteName = spriteName;
        return sp;
    }

    public static int CalculateNextDepth(GameObject go)
    {
        if (go == null) return 0;
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }

    public static int CalculateRaycastDepth(GameObject go)
    {
        UIWidget w = go != null ? go.GetComponent<UIWidget>() : null;
        if (w != null) return w.raycastDepth;
        int depth = int.MaxValue;
        if (go != null) foreach (UIWidget c in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Min(depth, c.raycastDepth);
        return depth == int.MaxValue ? 0 : depth;
    }

    public static int AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null) return 0;
        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel != null)
        {
            foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
            return 1;
        }
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
        return 2;
    }

    public static void BringForward(GameObject go)
    {
        int val = AdjustDepth(go, 1000);
        if (val == 1) NormalizePanelDepths(); else if (val == 2) NormalizeWidgetDepths();
    }

    public static void PushBack(GameObject go)
    {
        int val = AdjustDepth(go, -1000);
        if (val == 1) NormalizePanelDepths(); else if (val == 2) NormalizeWidgetDepths();
    }

    public static void NormalizeDepths() { NormalizeWidgetDepths(); NormalizePanelDepths(); }

    public static void NormalizeWidgetDepths()
    {
        List<UIWidget> list = new List<UIWidget>(Object.FindObjectsOfType<UIWidget>());
        list.Sort((a, b) => a.depth.CompareTo(b.depth));
        int start = 0, prev = int.MinValue;
        foreach (UIWidget w in list) { if (w.depth != prev) { prev = w.depth; start++; } w.depth = start - 1; }
    }

    public static void NormalizePanelDepths()
    {
        List<UIPanel> list = new List<UIPanel>(UIPanel.list);
        list.Sort((a, b) => a.depth.CompareTo(b.depth));
        int start = 0, prev = int.MinValue;
        foreach (UIPanel p in list) { if (p.depth != prev) { prev = p.depth; start++; } p.depth = start - 1; }
    }

    public static UIPanel CreateUI(bool advanced3D) { return CreateUI(null, advanced3D, -1); }
    public static UIPanel CreateUI(bool advanced3D, int layer) { return CreateUI(null, advanced3D, layer); }

    /// <summary>
    /// advanced3D is ignored and no camera is made in this stub: it only finds or creates a UIRoot
    /// and returns a UIPanel on it. NGUI instead builds a whole UI hierarchy with its own camera.
    /// </summary>
    public static UIPanel CreateUI(Transform trans, bool advanced3D, int layer)
    {
        UIRoot root = trans != null ? FindInParents<UIRoot>(trans.gameObject) : null;
        if (root == null && UIRoot.list.Count > 0) root = UIRoot.list[0];
        if (root == null)
        {
            GameObject go = new GameObject("UI Root");
            if (layer >= 0) go.layer = layer;
            root = go.AddComponent<UIRoot>();
        }
        UIPanel panel = root.GetComponent<UIPanel>();
        if (panel == null) panel = root.gameObject.AddComponent<UIPanel>();
        return panel;
    }

    public static void SetChildLayer(Transform t, int layer)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            child.gameObject.layer = layer;
            SetChildLayer(child, layer);
        }
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        SetChildLayer(go.transform, layer);
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        return comp;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    public static T FindInParents<T>(Transform trans) where T : Component { return trans != null ? FindInParents<T>(trans.gameObject) : null; }

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is Transform t) obj = t.gameObject;
        if (obj is GameObject go) go.transform.SetParent(null, false);
        Object.Destroy(obj);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null) Object.DestroyImmediate(obj);
    }

    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount != 0)
        {
            Transform child = t.GetChild(0);
            child.SetParent(null, false);
            Object.Destroy(child.gameObject);
        }
    }

    public static void Broadcast(string funcName) { Broadcast(funcName, null); }

    public static void Broadcast(string funcName, object param)
    {
        foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
            if (go.transform.parent == null) go.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
    }

    public static bool IsChild(Transform parent, Transform child)
    {
        for (Transform t = child; t != null; t = t.parent) if (t == parent) return true;
        return false;
    }

    public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }

    public static void SetActive(GameObject go, bool state, bool compatibilityMode)
    {
        if (go == null) return;
        go.SetActive(state);
        if (state) MarkParentAsChanged(go);
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) SetActive(t.GetChild(i).gameObject, state);
    }

    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }
    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static void SetActiveSelf(GameObject go, bool state) { go.SetActive(state); }

    public static void SetLayer(GameObject go, string layerName) { SetLayer(go, LayerMask.NameToLayer(layerName)); }

    public static void MarkParentAsChanged(GameObject go)
    {
        if (go == null) return;
        foreach (UIRect rect in go.GetComponentsInChildren<UIRect>()) rect.ParentHasChanged();
    }

    public static void ImmediatelyCreateDrawCalls(GameObject root)
    {
        if (root == null) return;
        foreach (UIPanel p in root.GetComponentsInChildren<UIPanel>()) p.Refresh();
    }

    public static GameObject GetRoot(GameObject go)
    {
        if (go == null) return null;
        Transform t = go.transform;
        while (t.parent != null) t = t.parent;
        return t.gameObject;
    }

    public static T[] FindActive<T>() where T : Component { return Object.FindObjectsOfType<T>(); }

    public static Vector3[] GetSides(this Camera cam) { return GetSides(cam, 0f, null); }
    public static Vector3[] GetSides(this Camera cam, float depth) { return GetSides(cam, depth, null); }
    public static Vector3[] GetSides(this Camera cam, Transform relativeTo) { return GetSides(cam, 0f, relativeTo); }

    /// <summary>
    /// cam is ignored in this stub. The sides are the midpoints of a screen-sized rectangle centred
    /// on the origin, so 1920 by 1080 gives (-960,0), (0,540), (960,0) and (0,-540). NGUI takes
    /// them from the camera's view.
    /// </summary>
    public static Vector3[] GetSides(this Camera cam, float depth, Transform relativeTo)
    {
        float w = Screen.width * 0.5f, h = Screen.height * 0.5f;
        var sides = new[] { new Vector3(-w, 0f, depth), new Vector3(0f, h, depth), new Vector3(w, 0f, depth), new Vector3(0f, -h, depth) };
        if (relativeTo != null) for (int i = 0; i < 4; i++) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
        return sides;
    }

    public static Vector3[] GetWorldCorners(this Camera cam) { return GetWorldCorners(cam, 0f, null); }
    public static Vector3[] GetWorldCorners(this Camera cam, float depth) { return GetWorldCorners(cam, depth, null); }
    public static Vector3[] GetWorldCorners(this Camera cam, Transform relativeTo) { return GetWorldCorners(cam, 0f, relativeTo); }

    /// <summary>
    /// Likewise built from the screen size around the origin, bottom-left first and then clockwise,
    /// rather than from the camera as in NGUI.
    /// </summary>
    public static Vector3[] GetWorldCorners(this Camera cam, float depth, Transform relativeTo)
    {
        float w = Screen.width * 0.5f, h = Screen.height * 0.5f;
        var c = new[] { new Vector3(-w, -h, depth), new Vector3(-w, h, depth), new Vector3(w, h, depth), new Vector3(w, -h, depth) };
        if (relativeTo != null) for (int i = 0; i < 4; i++) c[i] = relativeTo.InverseTransformPoint(c[i]);
        return c;
    }

    public static string GetFuncName(object obj, string method) { return obj == null ? "<null>" : obj.GetType() + "/" + method; }

    public static void Execute<T>(GameObject go, string funcName) where T : Component
    {
        foreach (T comp in go.GetComponents<T>())
        {
            MethodInfo m = comp.GetType().GetMethod(funcName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(comp, null);
        }
    }

    public static void ExecuteAll<T>(GameObject root, string funcName) where T : Component
    {
        Execute<T>(root, funcName);
        Transform t = root.transform;
        for (int i = 0; i < t.childCount; i++) ExecuteAll<T>(t.GetChild(i).gameObject, funcName);
    }

    public static void MakePixelPerfect(Transform t)
    {
        UIWidget w = t.GetComponent<UIWidget>();
        if (w != null) w.MakePixelPerfect();
        for (int i = 0; i < t.childCount; i++) MakePixelPerfect(t.GetChild(i));
    }

    /// <summary>
    /// A null bytes array gives false in this stub, because WriteAllBytes throws and the catch
    /// swallows it; NGUI deletes the file and returns true.
    /// </summary>
    public static bool Save(string fileName, byte[] bytes)
    {
        try { System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, fileName), bytes); return true; }
        catch { return false; }
    }

    public static byte[] Load(string fileName)
    {
        string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
        return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
    }

    public static Color ApplyPMA(Color c) { if (c.a != 1f) { c.r *= c.a; c.g *= c.a; c.b *= c.a; } return c; }

    public static string EncodeColor(Color c) { return NGUIText.EncodeColor24(c); }
    public static Color ParseColor(string text, int offset) { return NGUIText.ParseColor24(text, offset); }
    public static string StripSymbols(string text) { return NGUIText.StripSymbols(text); }

    public static Vector3 Round(Vector3 v) { v.x = Mathf.Round(v.x); v.y = Mathf.Round(v.y); v.z = Mathf.Round(v.z); return v; }

    /// <summary>
    /// Gives the enum name in this stub, unlike NGUI, which maps many keys to short captions.
    /// </summary>
    public static string KeyToCaption(KeyCode key) { return key.ToString(); }
}

public static class NGUIMath
{
    public static float Lerp(float from, float to, float factor) { return from * (1f - factor) + to * factor; }
    public static int ClampIndex(int val, int max) { return val < 0 ? 0 : (val < max ? val : max - 1); }
    public static int RepeatIndex(int val, int max) { if (max < 1) return 0; while (val < 0) val += max; while (val >= max) val -= max; return val; }
    public static float WrapAngle(float angle) { while (angle > 180f) angle -= 360f; while (angle < -180f) angle += 360f; return angle; }
    public static float Wrap01(float val) { return val - Mathf.FloorToInt(val); }
    /// <summary>
    /// Throws FormatException on a non-hex character in this stub, where NGUI returns 15.
    /// </summary>
    public static int HexToDecimal(char ch) { return Convert.ToInt32(ch.ToString(), 16); }
    public static char DecimalToHexChar(int num) { return "0123456789ABCDEF"[Mathf.Clamp(num, 0, 15)]; }

    public static string DecimalToHex24(int num) { return (num & 0xFFFFFF).ToString("X6"); }
    public static string DecimalToHex32(int num) { return num.ToString("X8"); }

    public static int ColorToInt(Color c)
    {
        int retVal = 0;
        retVal |= Mathf.RoundToInt(c.r * 255f) << 24;
        retVal |= Mathf.RoundToInt(c.g * 255f) << 16;
        retVal |= Mathf.RoundToInt(c.b * 255f) << 8;
        retVal |= Mathf.RoundToInt(c.a * 255f);
        return retVal;
    }

    public static Color IntToColor(int val)
    {
        float inv = 1f / 255f;
        return new Color(((val >> 24) & 0xFF) * inv, ((val >> 16) & 0xFF) * inv, ((val >> 8) & 0xFF) * inv, (val & 0xFF) * inv);
    }

    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    public static UIWidget.Pivot GetPivot(Vector2 offset)
    {
        if (offset.x == 0f) return offset.y == 0f ? UIWidget.Pivot.BottomLeft : offset.y == 1f ? UIWidget.Pivot.TopLeft : UIWidget.Pivot.Left;
        if (offset.x == 1f) return offset.y == 0f ? UIWidget.Pivot.BottomRight : offset.y == 1f ? UIWidget.Pivot.TopRight : UIWidget.Pivot.Right;
        return offset.y == 0f ? UIWidget.Pivot.Bottom : offset.y == 1f ? UIWidget.Pivot.Top : UIWidget.Pivot.Center;
    }

    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);
        Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        foreach (UIWidget w in widgets)
        {
            if (!w.enabled) continue;
            foreach (Vector3 v in w.worldCorners) { vMax = Vector3.Max(v, vMax); vMin = Vector3.Min(v, vMin); }
        }
        Bounds b = new Bounds(vMin, Vector3.zero);
        b.Encapsulate(vMax);
        return b;
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false); }
    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) { return CalculateRelativeWidgetBounds(trans, trans, considerInactive); }
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }

    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren = true)
    {
        if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
        bool isSet = false;
        Matrix4x4 toLocal = relativeTo.worldToLocalMatrix;
        Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        CalculateRelativeWidgetBounds(content, considerInactive, true, ref toLocal, ref vMin, ref vMax, ref isSet, considerChildren);
        if (!isSet) return new Bounds(Vector3.zero, Vector3.zero);
        Bounds b = new Bounds(vMin, Vector3.zero);
        b.Encapsulate(vMax);
        return b;
    }

    static void CalculateRelativeWidgetBounds(Transform content, bool considerInactive, bool isRoot, ref Matrix4x4 toLocal, ref Vector3 vMin, ref Vector3 vMax, ref bool isSet, bool considerChildren)
    {
        if (content == null) return;
        if (!considerInactive && !content.gameObject.activeInHierarchy) return;
        UIPanel p = isRoot ? null : content.GetComponent<UIPanel>();
        if (p != null && !p.enabled) return;
        if (p != null && p.clipping != UIDrawCall.Clipping.None)
        {
            foreach (Vector3 c in p.worldCorners) Add(toLocal.MultiplyPoint3x4(c), ref vMin, ref vMax, ref isSet);
            return;
        }
        UIWidget w = content.GetComponent<UIWidget>();
        if (w != null && w.enabled)
        {
            foreach (Vector3 c in w.worldCorners) Add(toLocal.MultiplyPoint3x4(c), ref vMin, ref vMax, ref isSet);
            if (!considerChildren) return;
        }
        for (int i = 0; i < content.childCount; i++)
            CalculateRelativeWidgetBounds(content.GetChild(i), considerInactive, false, ref toLocal, ref vMin, ref vMax, ref isSet, true);
    }

    static void Add(Vector3 v, ref Vector3 vMin, ref Vector3 vMax, ref bool isSet)
    {
        vMax = Vector3.Max(v, vMax);
        vMin = Vector3.Min(v, vMin);
        isSet = true;
    }

    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        float dampeningFactor = 1f - strength * 0.001f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float totalDampening = Mathf.Pow(dampeningFactor, ms);
        Vector3 vTotal = velocity * ((totalDampening - 1f) / Mathf.Log(dampeningFactor));
        velocity = velocity * totalDampening;
        return vTotal * 0.06f;
    }

    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        deltaTime = 0.001f * strength;
        float cumulative = 0f;
        for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
        return cumulative;
    }

    public static float SpringLerp(float from, float to, float strength, float deltaTime) { return Mathf.Lerp(from, to, SpringLerp(strength, deltaTime)); }
    public static Vector2 SpringLerp(Vector2 from, Vector2 to, float strength, float deltaTime) { return Vector2.Lerp(from, to, SpringLerp(strength, deltaTime)); }
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) { return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime)); }

    public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        Vector2 offset = Vector2.zero;
        float contentX = maxRect.x - minRect.x, contentY = maxRect.y - minRect.y;
        float areaX = maxArea.x - minArea.x, areaY = maxArea.y - minArea.y;
        if (contentX > areaX) { float diff = contentX - areaX; minArea.x -= diff; maxArea.x += diff; }
        if (contentY > areaY) { float diff = contentY - areaY; minArea.y -= diff; maxArea.y += diff; }
        if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
        if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
        if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
        if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
        return offset;
    }
}

// A text image placeholder ([img id=...]) found in a label's text: index in the processed text and the general image id.
public class TextImage
{
    public int textIndex;
    public string generalImageId;
    public TextImage() { }
    public TextImage(int textIndex, string generalImageId) { this.textIndex = textIndex; this.generalImageId = generalImageId; }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
    public enum SymbolStyle { None, Normal, Colored, NoOutline }

    public const char ImagePlaceholder = '\u3000';

    public static UIFont bitmapFont;
    public static Font dynamicFont;
    public static int fontSize = 16;
    public static float fontScale = 1f;
    public static float pixelDensity = 1f;
    public static FontStyle fontStyle = FontStyle.Normal;
    public static Alignment alignment = Alignment.Left;
    public static Color tint = Color.white;
    public static int rectWidth = 1000000;
    public static int rectHeight = 1000000;
    public static int regionWidth = 1000000;
    public static int regionHeight = 1000000;
    public static int maxLines = 0;
    public static bool gradient = false;
    public static Color gradientBottom = Color.white;
    public static Color gradientTop = Color.white;
    public static bool encoding = false;
    public static float spacingX = 0f;
    public static float spacingY = 0f;
    public static bool premultiply = false;
    public static SymbolStyle symbolStyle;
    public static int finalSize = 0;
    public static float finalSpacingX = 0f;
    public static float finalLineHeight = 0f;
    public static float baseline = 0f;
    public static bool useSymbols = false;
    public static List<KeyValuePair<int, int>> ignoreEncodings;
    public static List<TextImage> textImages = new List<TextImage>();

    public static void Update() { Update(true); }
    /// <summary>
    /// request is ignored and only the three final values are computed in this stub, while NGUI
    /// also asks the dynamic font for glyphs when request is true.
    /// </summary>
    public static void Update(bool request)
    {
        finalSize = Mathf.RoundToInt(fontSize / pixelDensity);
        finalSpacingX = spacingX * fontScale;
        finalLineHeight = (fontSize + spacingY) * fontScale;
    }

    /// <summary>
    /// Does nothing in this stub, unlike NGUI, which requests the text's glyphs from the dynamic
    /// font.
    /// </summary>
    public static void Prepare(string text) { }

    /// <summary>
    /// Measures no font in this stub. ASCII and half-width katakana (U+FF61 to U+FF9F) take half
    /// the scaled size and every other character the full size, so with fontSize 16 and fontScale
    /// 1, 'A' is 8 and 'あ' is 16. NGUI reads real glyph widths.
    /// </summary>
    public static float GetGlyphWidth(char ch)
    {
        if (ch == '\n') return 0f;
        float size = fontSize * fontScale;
        return (ch < 0x80 || (ch >= 0xFF61 && ch <= 0xFF9F)) ? size * 0.5f : size;
    }

    static bool Ignored(int index)
    {
        if (ignoreEncodings == null) return false;
        foreach (var p in ignoreEncodings) if (index >= p.Key && index < p.Value) return true;
        return false;
    }

    public static bool IsHex(char ch) { return (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F'); }

    public static bool ParseSymbol(string text, ref int index)
    {
        int n = 1; bool bold = false, italic = false, underline = false, strike = false, ignoreColor = false;
        return ParseSymbol(text, ref index, null, false, ref n, ref bold, ref italic, ref underline, ref strike, ref ignoreColor);
    }

    public static bool ParseSymbol(string text, ref int index, List<Color> colors, bool premultiply, ref int sub, ref bool bold, ref bool italic, ref bool underline, ref bool strike, ref bool ignoreColor)
    {
        int length = text.Length;
        if (index + 3 > length || text[index] != '[' || Ignored(index)) return false;
        if (text[index + 2] == ']')
        {
            if (text[index + 1] == '-') { if (colors != null && colors.Count > 1) colors.RemoveAt(colors.Count - 1); index += 3; return true; }
            string sub3 = text.Substring(index, 3);
            switch (sub3)
            {
                case "[b]": bold = true; index += 3; return true;
                case "[i]": italic = true; index += 3; return true;
                case "[u]": underline = true; index += 3; return true;
                case "[s]": strike = true; index += 3; return true;
                case "[c]": ignoreColor = true; index += 3; return true;
            }
        }
        if (index + 4 > length) return false;
        if (text[index + 3] == ']')
        {
            string sub4 = text.Substring(index, 4);
            switch (sub4)
            {
                case "[/b]": bold = false; index += 4; return true;
                case "[/i]": italic = false; index += 4; return true;
                case "[/u]": underline = false; index += 4; return true;
                case "[/s]": strike = false; index += 4; return true;
                case "[/c]": ignoreColor = false; index += 4; return true;
            }
            // A two-hex [AA] alpha tag is skipped here without changing any colour, while NGUI
            // applies it as the text's alpha.
            if (IsHex(text[index + 1]) && IsHex(text[index + 2])) { index += 4; return true; }
        }
        if (index + 5 > length) return false;
        if (text[index + 4] == ']')
        {
            string sub5 = text.Substring(index, 5);
            if (sub5 == "[sub]" || sub5 == "[sup]") { sub = sub5 == "[sub]" ? 1 : 2; index += 5; return true; }
        }
        if (index + 6 > length) return false;
        if (text[index + 5] == ']')
        {
            string sub6 = text.Substring(index, 6);
            if (sub6 == "[/sub]" || sub6 == "[/sup]" || sub6 == "[/url]") { sub = 0; index += 6; return true; }
        }
        if (text[index + 1] == 'u' && text[index + 2] == 'r' && text[index + 3] == 'l' && text[index + 4] == '=')
        {
            int closing = text.IndexOf(']', index + 4);
            if (closing != -1) { index = closing + 1; return true; }
            index = text.Length; return true;
        }
        if (index + 8 > length) return false;
        if (text[index + 7] == ']')
        {
            bool ok = true;
            for (int i = 1; i < 7; i++) ok &= IsHex(text[index + i]);
            if (ok)
            {
                if (colors != null) { Color c = ParseColor24(text, index + 1); c.a = colors[colors.Count - 1].a; colors.Add(c); }
                index += 8; return true;
            }
        }
        if (index + 10 > length) return false;
        if (text[index + 9] == ']')
        {
            bool ok = true;
            for (int i = 1; i < 9; i++) ok &= IsHex(text[index + i]);
            if (ok)
            {
                if (colors != null) colors.Add(ParseColor32(text, index + 1));
                index += 10; return true;
            }
        }
        return false;
    }

    public static string StripSymbols(string text)
    {
        if (text == null) return null;
        var sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length;)
        {
            if (text[i] == '[' && ParseSymbol(text, ref i)) continue;
            sb.Append(text[i]);
            i++;
        }
        return sb.ToString();
    }

    // Replaces [img id=...] tags with a one-character placeholder and records them (the project's NGUI extension).
    public static string ProcessImages(string text, List<TextImage> images)
    {
        images?.Clear();
        if (string.IsNullOrEmpty(text) || text.IndexOf("[img", StringComparison.Ordinal) < 0) return text ?? "";
        var sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '[' && string.CompareOrdinal(text, i, "[img", 0, 4) == 0)
            {
                int close = text.IndexOf(']', i);
                if (close > 0)
                {
                    string inner = text.Substring(i + 4, close - i - 4).Trim();
                    string id = inner.StartsWith("id=") ? inner.Substring(3).Trim().Trim('"', '\'') : inner;
                    images?.Add(new TextImage(sb.Length, id));
                    sb.Append(ImagePlaceholder);
                    i = close;
                    continue;
                }
            }
            sb.Append(text[i]);
        }
        return sb.ToString();
    }

    public static Color ParseColor(string text) { return ParseColor(text, 0); }
    public static Color ParseColor(string text, int offset) { return ParseColor24(text, offset); }

    public static Color ParseColor24(string text, int offset)
    {
        int r = (NGUIMath.HexToDecimal(text[offset]) << 4) | NGUIMath.HexToDecimal(text[offset + 1]);
        int g = (NGUIMath.HexToDecimal(text[offset + 2]) << 4) | NGUIMath.HexToDecimal(text[offset + 3]);
        int b = (NGUIMath.HexToDecimal(text[offset + 4]) << 4) | NGUIMath.HexToDecimal(text[offset + 5]);
        float f = 1f / 255f;
        return new Color(f * r, f * g, f * b);
    }

    public static Color ParseColor32(string text, int offset)
    {
        Color c = ParseColor24(text, offset);
        int a = (NGUIMath.HexToDecimal(text[offset + 6]) << 4) | NGUIMath.HexToDecimal(text[offset + 7]);
        c.a = a / 255f;
        return c;
    }

    public static string EncodeColor(Color c) { return EncodeColor24(c); }
    public static string EncodeColor(string text, Color c) { return "[c][" + EncodeColor24(c) + "]" + text + "[-][/c]"; }
    public static string EncodeAlpha(float a) { return NGUIMath.DecimalToHex32(Mathf.Clamp(Mathf.RoundToInt(a * 255f), 0, 255)).Substring(6, 2); }

    public static string EncodeColor24(Color c)
    {
        int i = 0xFFFFFF & (NGUIMath.ColorToInt(c) >> 8);
        return NGUIMath.DecimalToHex24(i);
    }

    public static string EncodeColor32(Color c) { return NGUIMath.DecimalToHex32(NGUIMath.ColorToInt(c)); }

    // Lines of the text wrapped to the given width (symbols stripped, placeholders kept).
    public static List<string> WrapLines(string text, float width)
    {
        var lines = new List<string>();
        string plain = encoding ? StripSymbols(text ?? "") : (text ?? "");
        foreach (string raw in plain.Split('\n'))
        {
            var sb = new StringBuilder();
            float x = 0f;
            foreach (char ch in raw)
            {
                float w = GetGlyphWidth(ch) + finalSpacingX;
                if (x + w > width + 0.01f && sb.Length > 0) { lines.Add(sb.ToString()); sb.Clear(); x = 0f; }
                sb.Append(ch);
                x += w;
            }
            lines.Add(sb.ToString());
        }
        if (maxLines > 0 && lines.Count > maxLines) lines.RemoveRange(maxLines, lines.Count - maxLines);
        return lines;
    }

    public static float LineWidth(string line)
    {
        float x = 0f;
        foreach (char ch in line) x += GetGlyphWidth(ch) + finalSpacingX;
        return x;
    }

    /// <summary>
    /// In this stub the size comes from estimated glyph widths rather than font glyphs as in NGUI.
    /// "AB" and "あ" on two lines, with fontSize 16, scale 1 and no spacing, give 16 by 32.
    /// </summary>
    public static Vector2 CalculatePrintedSize(string text)
    {
        List<string> lines = WrapLines(text, rectWidth);
        float w = 0f;
        foreach (string l in lines) w = Mathf.Max(w, LineWidth(l));
        return new Vector2(w, lines.Count * (fontSize + spacingY) * fontScale - spacingY * fontScale);
    }

    public static bool WrapText(string text, out string finalText) { return WrapText(text, out finalText, false); }

    public static bool WrapText(string text, out string finalText, bool keepCharCount)
    {
        // Always returns true with the text split at rectWidth in this stub, where NGUI returns
        // false when the text doesn't fit the height or line limit.
        finalText = string.Join("\n", WrapLines(text, rectWidth));
        return true;
    }

    // Fills verts with two corners (bottom-left, top-right) per printed character and indices with its index in text.
    public static void PrintExactCharacterPositions(string text, List<Vector3> verts, List<int> indices)
    {
        // In this stub, characters are placed from the top-left on estimated widths, with no
        // alignment and with spaces skipped; NGUI uses the font's glyph bounds.
        if (string.IsNullOrEmpty(text)) return;
        float lineHeight = (fontSize + spacingY) * fontScale;
        float size = fontSize * fontScale;
        float x = 0f, y = 0f;
        for (int i = 0; i < text.Length;)
        {
            char ch = text[i];
            if (encoding && ch == '[' && ParseSymbol(text, ref i)) continue;
            if (ch == '\n') { x = 0f; y -= lineHeight; i++; continue; }
            float w = GetGlyphWidth(ch);
            if (x + w > rectWidth + 0.01f && x > 0f) { x = 0f; y -= lineHeight; }
            if (ch != ' ')
            {
                indices?.Add(i);
                verts.Add(new Vector3(x, y - size, 0f));
                verts.Add(new Vector3(x + w, y, 0f));
            }
            x += w + finalSpacingX;
            i++;
        }
    }

    public static void PrintCharacterPositions(string text, List<Vector3> verts, List<int> indices) { PrintExactCharacterPositions(text, verts, indices); }
}

public static class RealTime
{
    public static float time { get { return Time.unscaledTime; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
