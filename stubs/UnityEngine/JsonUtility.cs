// Part of the stand-in for the Unity engine: JsonUtility with Unity's field rules, on Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Serializes through Newtonsoft.Json with a contract resolver that takes the fields
    /// Cloner.IsSerializedField accepts, from the topmost non-engine base class down, and keeps the
    /// first of any repeated name. A value provider writes null strings as "" and null arrays as
    /// empty arrays, and writes null lists, and types Cloner accepts as serializable, as fresh
    /// instances. Engine objects are written as an instanceID; on reading they are skipped and the
    /// field keeps its existing value. Conversion errors on a member of an object are logged as
    /// warnings and skipped.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            Error = (sender, args) =>
            {
                Exception error = args.ErrorContext.Error;
                bool conversion = error is JsonSerializationException || error.Message.StartsWith("Could not convert") || error.Message.StartsWith("Input string");
                if (args.CurrentObject != null && args.ErrorContext.Member != null && conversion)
                {
                    Debug.LogWarning("JsonUtility: " + args.ErrorContext.Error.Message);
                    args.ErrorContext.Handled = true;
                }
            },
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            JsonSerializer serializer = JsonSerializer.Create(settings);
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                serializer.Serialize(writer, obj, obj.GetType());
            return sw.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = Cloner.CreateInstance(type);
            try
            {
                if (type.IsValueType)
                {
                    JsonConvert.PopulateObject(json, target, settings);
                    return target;
                }
                JsonConvert.PopulateObject(json, target, settings);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            try { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            static bool IsEngineBase(Type t)
            {
                return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                    || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (Type t = objectType; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
                var members = new List<MemberInfo>();
                var names = new HashSet<string>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Cloner.IsSerializedField(f) && names.Add(f.Name)) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name;
                p.Readable = true;
                p.Writable = true;
                Type ft = ((FieldInfo)member).FieldType;
                p.ValueProvider = new UnityValueProvider(p.ValueProvider, ft);
                if (typeof(Object).IsAssignableFrom(ft)) p.Converter = ObjectReferenceConverter.Instance;
                Type element = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                if (element != null && typeof(Object).IsAssignableFrom(element)) p.ItemConverter = ObjectReferenceConverter.Instance;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (!objectType.IsAbstract && !objectType.IsInterface) c.DefaultCreator = () => Cloner.CreateInstance(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }

        sealed class UnityValueProvider : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public UnityValueProvider(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }

            public object GetValue(object target)
            {
                object v = inner.GetValue(target);
                if (v != null) return v;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (typeof(Object).IsAssignableFrom(type)) return null;
                if (typeof(IList).IsAssignableFrom(type) || (!type.IsAbstract && !type.IsInterface && Cloner.IsSerializableType(type)))
                    return Cloner.CreateInstance(type);
                return null;
            }
        }

        sealed class ObjectReferenceConverter : JsonConverter
        {
            public static readonly ObjectReferenceConverter Instance = new ObjectReferenceConverter();

            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }
    }
}
