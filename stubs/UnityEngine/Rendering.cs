// Part of the stand-in for the Unity engine: renderers, meshes, materials, shaders, cameras and fonts as plain data.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materialsValue = new Material[0];
        bool enabledValue = true;

        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
        /// <summary>
        /// Unity reports whether any camera can see the renderer; this stub only checks that the
        /// renderer is enabled and its object is active.
        /// </summary>
        public bool isVisible { get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; } }
        public Material sharedMaterial { get { return materialsValue.Length > 0 ? materialsValue[0] : null; } set { materialsValue = value == null ? new Material[0] : new[] { value }; } }
        public Material[] sharedMaterials { get { return (Material[])materialsValue.Clone(); } set { materialsValue = value ?? new Material[0]; } }
        /// <summary>
        /// Unity's material getter hands back a per-renderer copy of the shared material; here it
        /// returns the shared material itself, so edits reach every user of it.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public int lightmapIndex { get; set; } = -1;
        /// <summary>
        /// Unity gives the world-space box around the rendered geometry; here it is always a
        /// zero-size box at the transform position.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>
        /// Property blocks are neither read nor applied here, unlike Unity.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties) { }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    /// <summary>
    /// Every setter discards its value, so nothing set on a block can reach a renderer.
    /// </summary>
    public class MaterialPropertyBlock
    {
        public void Clear() { }
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
        public void SetTexture(string name, Texture value) { }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        public int positionCount { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public bool useWorldSpace { get; set; } = true;
        /// <summary>
        /// The position is thrown away; only SetPositions changes anything, and it stores just the
        /// count.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { }
        public void SetPositions(Vector3[] positions) { positionCount = positions.Length; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity's mesh getter duplicates the shared mesh for this filter; here it returns the
        /// shared mesh itself and creates an empty one only when none is set.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public sealed class Mesh : Object
    {
        public Mesh() { objectName = ""; }

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get; set; }
        public int vertexCount { get { return vertices.Length; } }
        public bool isReadable { get { return true; } }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        /// <summary>
        /// Normals and tangents are never computed here, unlike Unity, so they keep whatever was
        /// assigned.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        public void SetTangents(List<Vector4> inTangents) { tangents = inTangents.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        /// <summary>
        /// Any channel other than 0 writes uv2, so channels 2 and up overwrite it, unlike Unity's
        /// separate channels.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        /// <summary>
        /// The submesh index is ignored: all submeshes share one triangle array, unlike Unity.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }
        public void SetTriangles(List<int> triangles, int submesh) { this.triangles = triangles.ToArray(); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { triangles = indices; }
        public int[] GetTriangles(int submesh) { return triangles; }
        public int[] GetIndices(int submesh) { return triangles; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        Shader(string name) { objectName = name; }

        public bool isSupported { get { return true; } }
        public int renderQueue { get; set; } = 3000;
        public int maximumLOD { get; set; } = 600;
        public static int globalMaximumLOD { get; set; } = 600;

        /// <summary>
        /// Unity gives null for a shader it cannot find; here any non-empty name yields a shader,
        /// cached by name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader(name);
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!propertyIds.TryGetValue(name, out int id)) propertyIds[name] = id = propertyIds.Count + 1;
            return id;
        }

        public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { globals[nameID] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[PropertyToID(name)] = value; }
        public static float GetGlobalFloat(string name) { return globals.TryGetValue(PropertyToID(name), out object v) && v is float f ? f : 0f; }
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
        /// <summary>
        /// Global keywords are not tracked, so this stays false after EnableKeyword, unlike Unity.
        /// </summary>
        public static bool IsKeywordEnabled(string keyword) { return false; }
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        int renderQueueValue = -1;

        public Material(Shader shader) { this.shader = shader; objectName = ""; }
        /// <summary>
        /// The contents string is ignored, and a fixed shader is used.
        /// </summary>
        public Material(string contents) { shader = Shader.Find("Unlit/Transparent Colored"); objectName = ""; }

        public Material(Material source)
        {
            shader = source.shader;
            objectName = source.name;
            renderQueueValue = source.renderQueueValue;
            foreach (var kv in source.properties) properties[kv.Key] = kv.Value;
            foreach (string k in source.keywords) keywords.Add(k);
        }

        public Shader shader { get; set; }
        public int renderQueue { get { return renderQueueValue >= 0 ? renderQueueValue : shader != null ? shader.renderQueue : 3000; } set { renderQueueValue = value; } }
        public int passCount { get { return 1; } }
        public string[] shaderKeywords { get { return keywords.ToArray(); } set { keywords.Clear(); foreach (string k in value) keywords.Add(k); } }
        public bool enableInstancing { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        T Get<T>(int id, T fallback) { return properties.TryGetValue(id, out object v) && v is T t ? t : fallback; }

        /// <summary>
        /// Unity answers false when the shader lacks the property; here it is always true.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public bool HasProperty(int nameID) { return true; }
        public void SetFloat(string name, float value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { properties[nameID] = value; }
        public float GetFloat(string name) { return Get(Shader.PropertyToID(name), 0f); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }
        public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { properties[nameID] = value; }
        public Color GetColor(string name) { return Get(Shader.PropertyToID(name), Color.white); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }
        public void SetVector(string name, Vector4 value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { properties[nameID] = value; }
        public Vector4 GetVector(string name) { return Get(Shader.PropertyToID(name), Vector4.zero); }
        public Vector4 GetVector(int nameID) { return Get(nameID, Vector4.zero); }
        public void SetMatrix(string name, Matrix4x4 value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetMatrix(int nameID, Matrix4x4 value) { properties[nameID] = value; }
        public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { properties[nameID] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }
        public void SetTextureOffset(string name, Vector2 value) { properties[Shader.PropertyToID(name + "_ST_Offset")] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(Shader.PropertyToID(name + "_ST_Offset"), Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { properties[Shader.PropertyToID(name + "_ST_Scale")] = value; }
        public Vector2 GetTextureScale(string name) { return Get(Shader.PropertyToID(name + "_ST_Scale"), Vector2.one); }
        public void SetFloatArray(string name, float[] values) { properties[Shader.PropertyToID(name)] = values; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
        public bool SetPass(int pass) { return true; }
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat.properties) properties[kv.Key] = kv.Value; }
        /// <summary>
        /// The tag is discarded, so GetTag never returns it, unlike Unity.
        /// </summary>
        public void SetOverrideTag(string tag, string val) { }
        public string GetTag(string tag, bool searchFallbacks) { return ""; }
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4 }

    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool hdr { get { return allowHDR; } set { allowHDR = value; } }
        public DepthTextureMode depthTextureMode { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];
        public bool layerCullSpherical { get; set; }
        public int renderCount { get; private set; }
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;

        public int pixelWidth { get { return (int)(rect.width * ScreenWidth); } }
        public int pixelHeight { get { return (int)(rect.height * ScreenHeight); } }
        public Rect pixelRect
        {
            get { return new Rect(rect.x * ScreenWidth, rect.y * ScreenHeight, rect.width * ScreenWidth, rect.height * ScreenHeight); }
            set { rect = new Rect(value.x / ScreenWidth, value.y / ScreenHeight, value.width / ScreenWidth, value.height / ScreenHeight); }
        }
        /// <summary>
        /// Unity lets code override the aspect; the setter here does nothing, so the value always
        /// comes from pixel size.
        /// </summary>
        public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } set { } }

        float ScreenWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float ScreenHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Matrix4x4 cameraToWorldMatrix { get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)); } }
        /// <summary>
        /// Unity lets code set a custom view matrix; this setter does nothing.
        /// </summary>
        public Matrix4x4 worldToCameraMatrix { get { return cameraToWorldMatrix.inverse; } set { } }

        public static Camera main
        {
            get
            {
                Camera[] all = allCameras;
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        /// <summary>
        /// Unity sets this to the camera being rendered during render callbacks; here it is always
        /// null.
        /// </summary>
        public static Camera current { get { return null; } }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }
        public static int GetAllCameras(Camera[] cameras) { Camera[] all = allCameras; Array.Copy(all, cameras, Math.Min(all.Length, cameras.Length)); return Math.Min(all.Length, cameras.Length); }

        /// <summary>
        /// No rendering takes place; only renderCount goes up.
        /// </summary>
        public void Render() { renderCount++; }
        public void RenderWithShader(Shader shader, string replacementTag) { renderCount++; }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        public void ResetAspect() { }
        public void ResetProjectionMatrix() { }
        /// <summary>
        /// Unity copies all camera settings; only these six properties are copied here.
        /// </summary>
        public void CopyFrom(Camera other) { orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView; clearFlags = other.clearFlags; cullingMask = other.cullingMask; rect = other.rect; }

        /// <summary>
        /// Unity would apply projectionMatrix; these conversions use only orthographicSize or
        /// fieldOfView with aspect.
        /// </summary>
        Vector3 ViewportToLocal(Vector3 v)
        {
            float halfH = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            return new Vector3((v.x * 2f - 1f) * halfW, (v.y * 2f - 1f) * halfH, v.z);
        }

        Vector3 LocalToViewport(Vector3 l)
        {
            float halfH = orthographic ? orthographicSize : Math.Max(1e-5f, l.z) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            return new Vector3(halfW == 0f ? 0f : (l.x / halfW + 1f) * 0.5f, halfH == 0f ? 0f : (l.y / halfH + 1f) * 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) { return transform.position + transform.rotation * ViewportToLocal(position); }
        public Vector3 WorldToViewportPoint(Vector3 position) { return LocalToViewport(Quaternion.Inverse(transform.rotation) * (position - transform.position)); }
        public Vector3 ScreenToViewportPoint(Vector3 position) { Rect r = pixelRect; return new Vector3(r.width > 0 ? (position.x - r.x) / r.width : 0f, r.height > 0 ? (position.y - r.y) / r.height : 0f, position.z); }
        public Vector3 ViewportToScreenPoint(Vector3 position) { Rect r = pixelRect; return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = orthographic ? ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)) : transform.position;
            Vector3 target = ViewportToWorldPoint(new Vector3(position.x, position.y, Math.Max(nearClipPlane, 1f)));
            return new Ray(origin, orthographic ? transform.forward : target - origin);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }

    public struct CharacterInfo
    {
        public int index;
        public Rect uv;
        public Rect vert;
        public float width;
        public int size;
        public FontStyle style;
        public bool flipped;
        public int advance { get; set; }
        public int glyphWidth { get; set; }
        public int glyphHeight { get; set; }
        public int bearing { get; set; }
        public int minY { get; set; }
        public int maxY { get; set; }
        public int minX { get; set; }
        public int maxX { get; set; }
    }

    public sealed class Font : Object
    {
        public delegate void FontTextureRebuildCallback();
        public static event Action<Font> textureRebuilt;

        public Font() { objectName = ""; }
        public Font(string name) { objectName = name ?? ""; }

        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic { get { return true; } }
        public int fontSize { get; set; } = 16;
        public int ascent { get { return fontSize; } }
        public int lineHeight { get { return (int)Math.Ceiling(fontSize * 1.15f); } }
        public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname) { fontSize = size }; }
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) { return new Font(fontnames.FirstOrDefault()) { fontSize = size, fontNames = fontnames }; }
        public static string[] GetOSInstalledFontNames() { return new string[0]; }

        public bool HasCharacter(char c) { return true; }
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }

        /// <summary>
        /// Unity gives false for a character not yet in the font texture; here it is always true
        /// with an estimated width: 0.55 of the size below U+2E80, else the full size (size 16: 8.8
        /// rounds up to 9).
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            int s = size > 0 ? size : fontSize;
            int w = ch < 0x2E80 ? (int)Math.Ceiling(s * 0.55f) : s;
            info = new CharacterInfo { index = ch, size = s, style = style, advance = w, glyphWidth = w, glyphHeight = s, maxX = w, maxY = s };
            return true;
        }

        internal static void RaiseTextureRebuilt(Font f) { textureRebuilt?.Invoke(f); }
    }
}
