// Part of the stand-in for the Unity engine: AssetBundle; the stand-in bundle format is one JSON file { "<asset name>": <asset fields> }.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle { get { return bundle; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object assetValue;
        internal Object[] allAssetsValue;
        public Object asset { get { return assetValue; } }
        public Object[] allAssets { get { return allAssetsValue ?? (assetValue != null ? new[] { assetValue } : new Object[0]); } }
    }

    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> loadedBundles = new List<AssetBundle>();
        readonly Dictionary<string, JToken> assets = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> made = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        string sourcePath;

        AssetBundle() { }

        public bool isStreamedSceneAssetBundle { get { return false; } }

        public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0, 0); }
        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0); }

        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            // The crc and offset arguments are ignored here, whereas Unity checks the CRC and
            // reads the bundle starting at the given offset.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string full = Path.GetFullPath(path);
            if (loadedBundles.Any(b => b.sourcePath == full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            AssetBundle bundle = Parse(File.ReadAllBytes(path), Path.GetFileName(path));
            if (bundle != null) bundle.sourcePath = full;
            return bundle;
        }

        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { return Parse(binary, ""); }
        public static AssetBundle LoadFromStream(Stream stream) { var ms = new MemoryStream(); stream.CopyTo(ms); return Parse(ms.ToArray(), ""); }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return Request(LoadFromFile(path)); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return Request(LoadFromFile(path, crc)); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset) { return Request(LoadFromFile(path, crc, offset)); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return Request(LoadFromMemory(binary)); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) { return Request(LoadFromMemory(binary, crc)); }

        static AssetBundleCreateRequest Request(AssetBundle bundle)
        {
            // The request is already complete when returned, unlike Unity, where loading finishes
            // on a later frame.
            var r = new AssetBundleCreateRequest { bundle = bundle };
            r.Complete();
            return r;
        }

        static AssetBundle Parse(byte[] data, string name)
        {
            JObject root;
            try
            {
                string text = Encoding.UTF8.GetString(data ?? new byte[0]).TrimStart('\uFEFF');
                root = JObject.Parse(text);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle '" + name + "': " + e.Message);
                return null;
            }
            var bundle = new AssetBundle { objectName = name };
            foreach (JProperty p in root.Properties()) bundle.assets[p.Name] = p.Value;
            loadedBundles.Add(bundle);
            return bundle;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return loadedBundles.ToArray(); }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in loadedBundles.ToArray()) b.Unload(unloadAllObjects);
            loadedBundles.Clear();
        }

        string Resolve(string assetName)
        {
            if (string.IsNullOrEmpty(assetName)) return null;
            if (assets.ContainsKey(assetName)) return assets.Keys.First(k => string.Equals(k, assetName, StringComparison.OrdinalIgnoreCase));
            string wanted = Path.GetFileNameWithoutExtension(assetName.Replace('\\', '/'));
            return assets.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k.Replace('\\', '/')), wanted, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name) { return !destroyed && Resolve(name) != null; }
        public string[] GetAllAssetNames() { return assets.Keys.ToArray(); }
        /// <summary>
        /// Always empty and never read from the bundle, unlike Unity, which lists the scenes a
        /// scene bundle holds.
        /// </summary>
        public string[] GetAllScenePaths() { return new string[0]; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name, Type type)
        {
            if (destroyed) return null;
            string key = Resolve(name);
            if (key == null) return null;
            type = type ?? typeof(Object);
            string cacheKey = type.FullName + ":" + key;
            if (made.TryGetValue(cacheKey, out Object cached) && cached) return cached;
            Object asset = Make(key, assets[key], type);
            if (asset != null) made[cacheKey] = asset;
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { assetValue = LoadAsset(name, type) };
            r.Complete();
            return r;
        }

        /// <summary>
        /// Only the main asset is returned in these overloads; Unity's LoadAssetWithSubAssets also
        /// returns the asset's sub-assets.
        /// </summary>
        public Object[] LoadAssetWithSubAssets(string name) { Object a = LoadAsset(name); return a == null ? new Object[0] : new[] { a }; }
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { T a = LoadAsset<T>(name); return a == null ? new T[0] : new[] { a }; }
        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type) { return assets.Keys.ToArray().Select(k => LoadAsset(k, type)).Where(a => a != null).ToArray(); }

        public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }

        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            var r = new AssetBundleRequest { allAssetsValue = LoadAllAssets(type) };
            r.assetValue = r.allAssetsValue.FirstOrDefault();
            r.Complete();
            return r;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in made.Values) if (!(o is GameObject)) o.destroyed = true;
            made.Clear();
            Engine.RemoveRef(loadedBundles, this);
            destroyed = true;
        }

        static string Str(JToken t, string field)
        {
            return t is JObject o && o.TryGetValue(field, StringComparison.OrdinalIgnoreCase, out JToken v) && v.Type != JTokenType.Null ? v.ToString() : null;
        }

        static float Num(JToken t, string field, float fallback)
        {
            string s = Str(t, field);
            return s != null && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : fallback;
        }

        static Object Make(string key, JToken token, Type type)
        {
            string leaf = Path.GetFileNameWithoutExtension(key.Replace('\\', '/'));
            string json = token is JObject ? token.ToString(Newtonsoft.Json.Formatting.None) : null;

            if (type == typeof(TextAsset) || (type == typeof(Object) && !(token is JObject)))
            {
                string text = token.Type == JTokenType.String ? (string)token : Str(token, "text") ?? token.ToString(Newtonsoft.Json.Formatting.None);
                return new TextAsset(text) { name = leaf };
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                var tex = new Texture2D((int)Num(token, "width", 2), (int)Num(token, "height", 2)) { name = leaf };
                string png = Str(token, "png");
                if (png != null) { try { tex.LoadImage(Convert.FromBase64String(png)); } catch (FormatException) { } }
                if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                return tex;
            }
            if (type == typeof(AudioClip))
            {
                int frequency = (int)Num(token, "frequency", 44100);
                return AudioClip.Create(leaf, (int)(Num(token, "length", 1f) * frequency), (int)Num(token, "channels", 1), frequency, false);
            }
            if (type == typeof(Material)) return new Material(Shader.Find(Str(token, "shader") ?? "Unlit/Transparent Colored")) { name = leaf };
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                string prefab = Str(token, "prefab");
                GameObject go = prefab != null ? Engine.LoadPrefab(prefab) : null;
                if (go == null)
                {
                    go = Engine.MakeAsset(() =>
                    {
                        var g = new GameObject(leaf);
                        if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && !type.IsAbstract)
                        {
                            Component c = g.AddComponent(type);
                            if (json != null && c != null) JsonUtility.FromJsonOverwrite(json, c);
                        }
                        return g;
                    });
                }
                if (type == typeof(GameObject) || type == typeof(Object)) return go;
                return go.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = leaf;
                if (json != null) JsonUtility.FromJsonOverwrite(json, so);
                return so;
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var o = (Object)Cloner.CreateInstance(type);
                o.name = leaf;
                if (json != null) JsonUtility.FromJsonOverwrite(json, o);
                return o;
            }
            return null;
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        [Serializable]
        class Entry
        {
            public string name;
            public string hash;
            public string[] dependencies;
        }

        [SerializeField] List<Entry> bundles = new List<Entry>();

        public string[] GetAllAssetBundles() { return bundles.Select(b => b.name).ToArray(); }
        public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
        public Hash128 GetAssetBundleHash(string assetBundleName) { Entry e = bundles.FirstOrDefault(b => b.name == assetBundleName); return e == null ? new Hash128() : Hash128.Parse(e.hash ?? ""); }
        /// <summary>
        /// Returns only the direct dependencies in this stub, whereas Unity's GetAllDependencies
        /// also includes dependencies of dependencies.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName) { return GetDirectDependencies(assetBundleName); }
        public string[] GetDirectDependencies(string assetBundleName) { Entry e = bundles.FirstOrDefault(b => b.name == assetBundleName); return e?.dependencies ?? new string[0]; }
    }

    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        [SerializeField] string text;

        public bool isValid { get { return !string.IsNullOrEmpty(text) && text.Trim('0').Length > 0; } }
        public static Hash128 Parse(string hashString) { return new Hash128 { text = (hashString ?? "").ToLowerInvariant() }; }
        public override string ToString() { return string.IsNullOrEmpty(text) ? new string('0', 32) : text; }
        public bool Equals(Hash128 other) { return ToString() == other.ToString(); }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}
