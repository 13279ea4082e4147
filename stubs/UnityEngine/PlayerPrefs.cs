// Part of the stand-in for the Unity engine: PlayerPrefs kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        public const string FileName = "PlayerPrefs.json";
        static Dictionary<string, JValue> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        static Dictionary<string, JValue> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, JValue>();
                loadedFrom = path;
                if (File.Exists(path))
                {
                    try
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
                            if (p.Value is JValue v) values[p.Name] = v;
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
                }
                return values;
            }
        }

        internal static void ClearCache() { values = null; loadedFrom = null; }

        /// <summary>
        /// Each setter writes the whole file at once through Save, whereas Unity keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = new JValue(value); Save(); }
        public static void SetFloat(string key, float value) { Values[key] = new JValue((double)value); Save(); }
        public static void SetString(string key, string value) { Values[key] = new JValue(value ?? ""); Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static string GetString(string key) { return GetString(key, ""); }

        public static int GetInt(string key, int defaultValue)
        {
            if (!Values.TryGetValue(key, out JValue v) || v.Type != JTokenType.Integer) return defaultValue;
            return (int)(long)v.Value;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            if (!Values.TryGetValue(key, out JValue v) || v.Type != JTokenType.Float) return defaultValue;
            return Convert.ToSingle(v.Value, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue)
        {
            if (!Values.TryGetValue(key, out JValue v) || v.Type != JTokenType.String) return defaultValue;
            return (string)v.Value;
        }

        public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var o = new JObject();
            foreach (var kv in Values) o[kv.Key] = kv.Value;
            string path = FilePath;
            File.WriteAllText(path + ".tmp", o.ToString(Formatting.Indented));
            File.Move(path + ".tmp", path, true);
        }
    }
}
