// Stand-in for NGUI (Tasharen Entertainment): EventDelegate, the callback lists behind onClick/onChange/onFinished.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class EventDelegate
{
    [Serializable]
    public class Parameter
    {
        public Object obj;
        public string field;
        public Type expectedType = typeof(void);
        public bool cached;
        object mValue;

        public Parameter() { }
        public Parameter(Object obj, string field) { this.obj = obj; this.field = field; }
        public Parameter(object val) { mValue = val; }

        public object value
        {
            get
            {
                if (mValue != null) return mValue;
                if (obj != null && !string.IsNullOrEmpty(this.field))
                {
                    Type t = obj.GetType();
                    const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    PropertyInfo p = t.GetProperty(this.field, F);
                    if (p != null) return p.GetValue(obj, null);
                    FieldInfo f = t.GetField(this.field, F);
                    if (f != null) return f.GetValue(obj);
                }
                return obj;
            }
            set { mValue = value; }
        }

        public Type type { get { return mValue != null ? mValue.GetType() : obj != null ? obj.GetType() : typeof(void); } }
    }

    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters;
    public bool oneShot = false;

    [NonSerialized] Callback mCachedCallback;
    [NonSerialized] bool mRawDelegate;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCachedCallback = null; mRawDelegate = false; } }
    public string methodName { get { return mMethodName; } set { mMethodName = value; mCachedCallback = null; mRawDelegate = false; } }

    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                MethodInfo m = FindMethod();
                mParameters = m == null ? new Parameter[0] : new Parameter[m.GetParameters().Length];
                for (int i = 0; i < mParameters.Length; i++) mParameters[i] = new Parameter { expectedType = m.GetParameters()[i].ParameterType };
            }
            return mParameters;
        }
    }

    public bool isValid
    {
        get
        {
            if (mRawDelegate) return mCachedCallback != null && IsAlive(mCachedCallback);
            return mTarget != null && !string.IsNullOrEmpty(mMethodName);
        }
    }

    public bool isEnabled
    {
        get
        {
            // A delegate callback counts as enabled here even when its MonoBehaviour target is
            // disabled. NGUI stores a callback bound to a MonoBehaviour by target and method name,
            // so there isEnabled follows the target's enabled flag.
            if (mRawDelegate) return mCachedCallback != null && IsAlive(mCachedCallback);
            if (mTarget == null) return false;
            return mTarget.enabled;
        }
    }

    static bool IsAlive(Callback cb)
    {
        object t = cb.Target;
        if (t is Object uo) return uo != null;
        return true;
    }

    void Set(Callback call)
    {
        Clear();
        if (call == null) return;
        if (call.Target is MonoBehaviour mb && call.Method.GetParameters().Length == 0 && call.Method.DeclaringType != null && !call.Method.Name.Contains("<"))
        {
            mTarget = mb;
            mMethodName = call.Method.Name;
        }
        mCachedCallback = call;
        mRawDelegate = true;
    }

    void Set(MonoBehaviour target, string methodName)
    {
        Clear();
        mTarget = target;
        mMethodName = methodName;
    }

    MethodInfo FindMethod()
    {
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == mMethodName) return m;
        }
        return null;
    }

    public bool Execute()
    {
        if (mRawDelegate)
        {
            if (mCachedCallback == null || !IsAlive(mCachedCallback)) return false;
            mCachedCallback();
            return true;
        }
        if (mTarget == null) return false;
        MethodInfo m = FindMethod();
        if (m == null) { Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType()); return false; }
        ParameterInfo[] ps = m.GetParameters();
        object[] args = null;
        if (ps.Length > 0)
        {
            args = new object[ps.Length];
            Parameter[] pars = parameters;
            for (int i = 0; i < ps.Length; i++)
                args[i] = i < pars.Length && pars[i] != null ? pars[i].value : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
        }
        try { m.Invoke(m.IsStatic ? null : mTarget, args); }
        catch (TargetInvocationException ex) { throw ex.InnerException ?? ex; }
        return true;
    }

    public void Clear()
    {
        mTarget = null;
        mMethodName = null;
        mCachedCallback = null;
        mParameters = null;
        mRawDelegate = false;
    }

    public override string ToString()
    {
        if (mRawDelegate && mTarget == null) return mCachedCallback != null ? "[delegate]" : null;
        if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
        return null;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback cb)
        {
            if (mRawDelegate && mCachedCallback != null) return mCachedCallback.Equals(cb);
            return mTarget != null && ReferenceEquals(cb.Target, mTarget) && cb.Method.Name == mMethodName;
        }
        if (obj is EventDelegate ed)
        {
            if (ReferenceEquals(ed, this)) return true;
            if (mRawDelegate || ed.mRawDelegate) return mCachedCallback != null && ed.mCachedCallback != null && mCachedCallback.Equals(ed.mCachedCallback);
            return ReferenceEquals(mTarget, ed.mTarget) && mMethodName == ed.mMethodName;
        }
        return false;
    }

    public override int GetHashCode() { return 0; }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                try { del.Execute(); }
                catch (Exception ex) { Debug.LogException(ex.InnerException ?? ex); }
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot) { list.RemoveAt(i); continue; }
            }
            ++i;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
        return false;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) { Debug.LogWarning("Attempting to add a callback to a list that's null"); return null; }
        foreach (EventDelegate del in list) if (del != null && del.Equals(callback)) return del;
        EventDelegate ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null) { Debug.LogWarning("Attempting to add a callback to a list that's null"); return; }
        foreach (EventDelegate del in list) if (del != null && del.Equals(ev)) return;
        EventDelegate copy = ev.mRawDelegate ? new EventDelegate(ev.mCachedCallback) : new EventDelegate(ev.mTarget, ev.mMethodName);
        copy.mParameters = ev.mParameters;
        copy.oneShot = oneShot;
        list.Add(copy);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
        return false;
    }
}
