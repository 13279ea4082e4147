// Part of the stand-in for the Unity engine: textures, sprites and audio kept as plain data.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;

        public virtual int width { get { return widthValue; } set { widthValue = value; } }
        public virtual int height { get { return heightValue; } set { heightValue = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        /// <summary>
        /// wrapModeU and wrapModeV both read and write the single wrapMode here, so setting one
        /// also changes the other, unlike Unity, where the two axes are independent.
        /// </summary>
        public TextureWrapMode wrapModeU { get { return wrapMode; } set { wrapMode = value; } }
        public TextureWrapMode wrapModeV { get { return wrapMode; } set { wrapMode = value; } }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public int mipmapCount { get; protected set; } = 1;
        public Vector2 texelSize { get { return new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f); } }
        public static int masterTextureLimit { get; set; }
        /// <summary>
        /// This gives IntPtr.Zero, unlike Unity, which returns the native graphics handle.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;
        byte[] encoded;
        static Texture2D white, black, gray, red;

        public TextureFormat format { get; private set; }
        /// <summary>
        /// This is true in every state here, unlike Unity, which reports false after Apply with
        /// makeNoLongerReadable or for textures imported as not readable.
        /// </summary>
        public bool isReadable { get { return true; } }
        public bool alphaIsTransparency { get; set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// The mipChain and linear arguments are ignored, so mipmapCount stays 1, unlike Unity,
        /// which builds a full mip chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            widthValue = Math.Max(0, width);
            heightValue = Math.Max(0, height);
            format = textureFormat;
            objectName = "";
        }

        public static Texture2D whiteTexture { get { return white ?? (white = Filled(Color.white, "White")); } }
        public static Texture2D blackTexture { get { return black ?? (black = Filled(Color.black, "Black")); } }
        public static Texture2D grayTexture { get { return gray ?? (gray = Filled(Color.gray, "Gray")); } }
        public static Texture2D redTexture { get { return red ?? (red = Filled(Color.red, "Red")); } }
        public static Texture2D normalTexture { get { return grayTexture; } }

        static Texture2D Filled(Color c, string name)
        {
            var t = new Texture2D(4, 4) { name = name };
            var px = new Color[16];
            for (int i = 0; i < 16; i++) px[i] = c;
            t.SetPixels(px);
            return t;
        }

        Color32[] Pixels
        {
            get
            {
                if (pixels == null || pixels.Length != widthValue * heightValue) pixels = new Color32[widthValue * heightValue];
                return pixels;
            }
        }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!ReadImageSize(data, out int w, out int h))
            {
                // On failure only the size becomes 8x8 and the pixels are zeroed, unlike Unity,
                // which fills the texture with a visible error image.
                widthValue = 8;
                heightValue = 8;
                pixels = null;
                encoded = null;
                return false;
            }
            widthValue = w;
            heightValue = h;
            // A successful load keeps only the bytes and the header size and decodes no pixels, so
            // GetPixel and GetPixels return zeroed colours, unlike Unity, which decodes the image.
            pixels = null;
            encoded = data;
            format = TextureFormat.RGBA32;
            return true;
        }

        internal static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        /// <summary>
        /// The data is ignored here, unlike Unity, which copies the bytes into the texture.
        /// </summary>
        public void LoadRawTextureData(byte[] data) { encoded = null; }
        /// <summary>
        /// This returns zeroed bytes at four per pixel whatever the format, unlike Unity, which
        /// returns the texture's actual contents.
        /// </summary>
        public byte[] GetRawTextureData() { return new byte[widthValue * heightValue * 4]; }

        public bool Resize(int width, int height) { widthValue = width; heightValue = height; pixels = null; encoded = null; return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// Apply does nothing here, and makeNoLongerReadable has no effect, unlike Unity, which
        /// uploads to the GPU and can drop the readable copy.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public void Compress(bool highQuality) { }
        /// <summary>
        /// ReadPixels does nothing here, unlike Unity, which copies from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public Color GetPixel(int x, int y)
        {
            if (widthValue == 0 || heightValue == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, widthValue - 1);
            y = Mathf.Clamp(y, 0, heightValue - 1);
            return Pixels[y * widthValue + x];
        }

        /// <summary>
        /// This samples the nearest pixel with clamping and no interpolation, unlike Unity, which
        /// filters between pixels and follows the wrap mode.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * widthValue), (int)(v * heightValue)); }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= widthValue || y >= heightValue) return;
            Pixels[y * widthValue + x] = color;
            encoded = null;
        }

        public Color[] GetPixels() { return Array.ConvertAll(Pixels, c => (Color)c); }
        /// <summary>
        /// The mip level is ignored and the full-size pixels are returned.
        /// </summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }

        public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, widthValue, heightValue, colors); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (j * blockWidth + i < colors.Length) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public void SetPixels32(Color32[] colors)
        {
            Color32[] px = Pixels;
            Array.Copy(colors, px, Math.Min(colors.Length, px.Length));
            encoded = null;
        }

        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }

        public byte[] EncodeToPNG()
        {
            // A texture loaded from PNG bytes gets those same bytes back unchanged until a pixel
            // is set, rather than a fresh encoding.
            if (encoded != null && encoded.Length > 8 && encoded[0] == 0x89) return (byte[])encoded.Clone();
            return Png.Encode(widthValue, heightValue, Pixels);
        }

        /// <summary>
        /// These return PNG bytes, unlike Unity, which encodes JPEG and applies the quality
        /// setting.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }
    }

    internal static class Png
    {
        static uint[] crcTable;

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            WriteInt(ihdr, 0, width);
            WriteInt(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            var c = new byte[4];
            WriteInt(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        static uint Crc(byte[] b, int offset, int count, uint crc)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    crcTable[n] = c;
                }
            }
            for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        bool created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { widthValue = width; heightValue = height; this.depth = depth; this.format = format; objectName = ""; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }

        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public bool IsCreated() { return created; }
        public void DiscardContents() { }
        /// <summary>
        /// Each call allocates a new texture, unlike Unity, which reuses pooled ones, and
        /// ReleaseTemporary below does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 textureRectOffset { get { return Vector2.zero; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public bool packed { get { return false; } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        public Texture2D associatedAlphaSplitTexture { get { return null; } }

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, border = border, objectName = texture != null ? texture.name : "" };
        }
    }

    public sealed class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public bool preloadAudioData { get { return true; } }
        public bool loadInBackground { get { return false; } }
        public bool ambisonic { get { return false; } }
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        public bool isReadyToPlay { get { return true; } }

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { objectName = name, samples = lengthSamples, channels = Math.Max(1, channels), frequency = frequency };
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) { return Create(name, lengthSamples, channels, frequency, stream); }

        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { return true; }

        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (data != null) Array.Copy(data, Math.Min(offsetSamples, data.Length), buffer, 0, Math.Min(buffer.Length, Math.Max(0, data.Length - offsetSamples)));
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            if (data == null) data = new float[samples * channels];
            Array.Copy(buffer, 0, data, Math.Min(offsetSamples, data.Length), Math.Min(buffer.Length, Math.Max(0, data.Length - offsetSamples)));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip clipValue;
        float startedAt;
        float pausedPosition;
        bool playing;
        bool paused;
        float oneShotEnd;

        public AudioClip clip { get { return clipValue; } set { clipValue = value; } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool spatialize { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public AudioClip LastOneShotClip { get; private set; }

        internal override void OnEngineEnable() { if (playOnAwake && clipValue != null && !playing) Play(); }

        float Now { get { return Time.unscaledTime; } }
        float ClipLength { get { return clipValue != null ? clipValue.length / Math.Max(0.01f, Math.Abs(pitch)) : 0f; } }

        float Position
        {
            get
            {
                if (!playing) return 0f;
                if (paused) return pausedPosition;
                return Math.Max(0f, Now - startedAt);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (Now < oneShotEnd && !paused) return true;
                if (!playing || paused || clipValue == null) return false;
                float len = ClipLength;
                if (loop || len <= 0f) return Now >= startedAt;
                return Now >= startedAt && Position < len;
            }
        }

        public float time
        {
            get
            {
                float len = ClipLength;
                float p = Position;
                if (len > 0f) p = loop ? p % len : Math.Min(p, len);
                return p * Math.Abs(pitch);
            }
            set
            {
                float p = value / Math.Max(0.01f, Math.Abs(pitch));
                if (paused) pausedPosition = p;
                else startedAt = Now - p;
            }
        }

        public int timeSamples
        {
            get { return clipValue == null ? 0 : (int)(time * clipValue.frequency); }
            set { if (clipValue != null && clipValue.frequency > 0) time = (float)value / clipValue.frequency; }
        }

        public void Play() { PlayDelayed(0f); }
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

        public void PlayDelayed(float delay)
        {
            playing = clipValue != null;
            paused = false;
            startedAt = Now + Math.Max(0f, delay);
        }

        /// <summary>
        /// The scheduled time is ignored and playback starts at once, unlike Unity, which starts at
        /// that DSP time.
        /// </summary>
        public void PlayScheduled(double time) { PlayDelayed(0f); }
        public void SetScheduledStartTime(double time) { }
        public void SetScheduledEndTime(double time) { }
        public void Stop() { playing = false; paused = false; oneShotEnd = 0f; }

        public void Pause()
        {
            if (!playing || paused) return;
            pausedPosition = Position;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt = Now - pausedPosition;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            LastOneShotClip = clip;
            oneShotEnd = Math.Max(oneShotEnd, Now + clip.length);
        }

        /// <summary>
        /// These do nothing, unlike Unity, which creates a temporary object that plays the clip at
        /// the position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
        /// <summary>
        /// These fill with zeros, unlike Unity, which returns the playing audio's samples or
        /// spectrum.
        /// </summary>
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
    }

    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
    }

    public static class ScreenCapture
    {
        public static string LastScreenshotPath { get; private set; }

        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }

        public static void CaptureScreenshot(string filename, int superSize)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            // The file is written at once from zeroed pixels, unlike Unity, which saves the
            // rendered frame at the end of the frame.
            File.WriteAllBytes(path, Png.Encode(Screen.width, Screen.height, new Color32[Screen.width * Screen.height]));
            LastScreenshotPath = path;
        }

        /// <summary>
        /// This returns a texture of zeroed pixels sized to the screen, not the rendered image.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height); }
        public static Texture2D CaptureScreenshotAsTexture(int superSize) { return CaptureScreenshotAsTexture(); }
    }
}
