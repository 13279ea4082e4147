// Part of the stand-in for the Unity engine: Instantiate, copying what Unity serialises.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNullOrDestroyed(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy;
            Engine.DeferActivation(true);
            try
            {
                copy = CloneTree(source, map, pairs);
                copy.objectName = source.name + "(Clone)";
                foreach (var pair in pairs) CopyObjectFields(pair.Key, pair.Value, map);
                Transform t = copy.transformRef;
                if (position.HasValue)
                {
                    if (parent != null) t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation ?? Quaternion.identity;
                }
                else if (parent != null)
                {
                    if (worldStays)
                    {
                        t.localPosition = source.transformRef.position;
                        t.localRotation = source.transformRef.rotation;
                        t.localScale = source.transformRef.lossyScale;
                    }
                    t.SetParent(parent, worldStays);
                }
            }
            finally
            {
                Engine.DeferActivation(false);
            }
            Engine.OnReparented(copy);
            Engine.ActivateTree(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name, Engine.BuildingAssets, source.transformRef is RectTransform);
            go.activeSelfValue = source.activeSelfValue;
            go.tag = source.tag;
            go.layer = source.layer;
            go.isStatic = source.isStatic;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            Transform st = source.transformRef, dt = go.transformRef;
            map[st] = dt;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            if (st is RectTransform) pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = go.CreateComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.children)
            {
                if (child.destroyed) continue;
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.transformRef.parentRef = dt;
                dt.children.Add(cc.transformRef);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            if (original is Material material) return new Material(material) { name = original.name + "(Clone)" };
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyObjectFields(original, copy, map);
            copy.objectName = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Messages.Call(copy, "Awake");
                Messages.Call(copy, "OnEnable");
            }
            return copy;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        internal static void CopyObjectFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engineType && !IsSerializedField(f)) continue;
                    f.SetValue(target, CloneValue(f.GetValue(source), map, 0));
                }
            }
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.Assembly == EngineAssembly && t.IsValueType) return true;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return value;
            if (vt.Assembly == EngineAssembly && vt.IsValueType) return value;
            if (depth > MaxDepth) return null;
            if (value is Array array)
            {
                if (array.Rank != 1) return array.Clone();
                Array copy = Array.CreateInstance(vt.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (!IsSerializableType(vt)) return value;
            object result = vt.IsValueType ? value : CreateInstance(vt);
            for (Type t = vt; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    // For a struct every instance field is copied, serialised or not, while
                    // Unity's copy keeps only the fields it serialises and leaves the rest at
                    // their defaults.
                    if (vt.IsValueType ? (f.IsStatic || f.IsLiteral) : !IsSerializedField(f)) continue;
                    f.SetValue(result, CloneValue(f.GetValue(value), map, depth + 1));
                }
            }
            return result;
        }

        internal static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
