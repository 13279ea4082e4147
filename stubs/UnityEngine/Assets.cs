// Part of the stand-in for the Unity engine: ScriptableObject, TextAsset and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(string className)
        {
            Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(x => x != null);
            return t == null ? null : CreateInstance(t);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.objectName = "";
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>
        /// Does nothing in this stub; in Unity it marks the object as changed so the editor saves
        /// it.
        /// </summary>
        public void SetDirty() { }
    }

    public class TextAsset : Object
    {
        byte[] data;
        string textValue;

        public TextAsset() : this("") { }
        public TextAsset(string text) { textValue = text ?? ""; }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text
        {
            get
            {
                if (textValue == null)
                {
                    textValue = Encoding.UTF8.GetString(data);
                    if (textValue.Length > 0 && textValue[0] == '\uFEFF') textValue = textValue.Substring(1);
                }
                return textValue;
            }
        }

        public byte[] bytes { get { return data ?? Encoding.UTF8.GetBytes(textValue ?? ""); } }
        public long dataSize { get { return bytes.Length; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object assetValue;
        public Object asset { get { return assetValue; } }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static IEnumerable<string> Folders()
        {
            foreach (string f in Engine.ResourceFolders) yield return f;
            yield return Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        internal static string FindFile(string path, string[] extensions)
        {
            path = Engine.NormalizePath(path);
            foreach (string folder in Folders())
            {
                string basePath = Path.Combine(folder, path);
                foreach (string ext in extensions)
                    if (File.Exists(basePath + ext)) return basePath + ext;
                // A path that already ends in one of the listed extensions is also found here,
                // while Unity expects Resources paths without an extension.
                if (extensions.Contains(Path.GetExtension(basePath), StringComparer.OrdinalIgnoreCase) && File.Exists(basePath)) return basePath;
            }
            return null;
        }

        internal static void ClearCache() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type t = systemTypeInstance ?? typeof(Object);
            string key = t.FullName + ":" + Engine.NormalizePath(path);
            if (cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object result = LoadUncached(path, t);
            if (result != null && !(result is GameObject) && !(result is Component)) cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type t)
        {
            string leaf = Path.GetFileName(Engine.NormalizePath(path));
            if (t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject prefab = Engine.LoadPrefab(path);
                if (prefab != null) return t == typeof(GameObject) || t == typeof(Object) ? prefab : prefab.GetComponent(t);
                if (t != typeof(Object)) return null;
            }
            if (t == typeof(Object) || t == typeof(TextAsset))
            {
                string file = FindFile(path, TextExtensions);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = leaf };
                if (t == typeof(TextAsset)) return null;
            }
            // A Texture2D, Texture or Sprite request with no image file still gives a blank 2 by 2
            // texture here, where Unity returns null for a missing asset.
            if (t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(Sprite) || t == typeof(Object))
            {
                string file = FindFile(path, ImageExtensions);
                if (file == null && t == typeof(Object)) return null;
                var tex = new Texture2D(2, 2) { name = leaf };
                if (file != null) tex.LoadImage(File.ReadAllBytes(file));
                if (t == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                return tex;
            }
            // AudioClip, Material and Font requests read no file and give a new asset for any
            // path, even one that does not exist; Unity returns null when nothing is found.
            if (t == typeof(AudioClip)) return AudioClip.Create(leaf, 44100, 1, 44100, false);
            if (t == typeof(Material)) return new Material(Shader.Find("Unlit/Transparent Colored")) { name = leaf };
            if (t == typeof(Font)) return new Font(leaf);
            if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
            {
                string file = FindFile(path, new[] { ".json", ".asset", ".txt" });
                if (file == null) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(t);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = leaf;
                return so;
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var names = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            string dir = Engine.NormalizePath(path);
            foreach (string folder in Folders())
            {
                string full = Path.Combine(folder, dir);
                if (!Directory.Exists(full)) continue;
                foreach (string f in Directory.GetFiles(full))
                    names.Add((dir.Length > 0 ? dir + "/" : "") + Path.GetFileNameWithoutExtension(f));
            }
            return names.Select(n => Load(n, systemTypeInstance)).Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset loads at once and the request is already complete when returned, unlike
            // Unity, which loads in the background and reports isDone later.
            var request = new ResourceRequest { assetValue = Load(path, type) };
            request.Complete();
            return request;
        }

        public static T GetBuiltinResource<T>(string path) where T : Object { return Load<T>(path); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfTypeAll(type); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
        public static void UnloadAsset(Object assetToUnload) { foreach (var kv in cache.Where(kv => kv.Value == assetToUnload).ToList()) cache.Remove(kv.Key); }
        /// <summary>
        /// Frees nothing and returns an already finished operation; Unity unloads assets that are
        /// no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }
    }
}
