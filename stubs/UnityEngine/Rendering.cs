// Stands in for the Unity engine: textures, render textures, materials, shaders, meshes, cameras, GL, Graphics and audio; they keep what is set on them and draw or play nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
        ATF_RGB_DXT1 = 38, ATF_RGBA_JPG = 39, ATF_RGB_JPG = 40, EAC_R = 41, EAC_R_SIGNED = 42, EAC_RG = 43, EAC_RG_SIGNED = 44,
        ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47, ASTC_RGB_4x4 = 48, ASTC_RGB_5x5 = 49, ASTC_RGB_6x6 = 50, ASTC_RGB_8x8 = 51,
        ASTC_RGB_10x10 = 52, ASTC_RGB_12x12 = 53, ASTC_RGBA_4x4 = 54, ASTC_RGBA_5x5 = 55, ASTC_RGBA_6x6 = 56, ASTC_RGBA_8x8 = 57,
        ASTC_RGBA_10x10 = 58, ASTC_RGBA_12x12 = 59
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9,
        ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, ARGBInt = 17, RGInt = 18, RInt = 19
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Texture : Object
    {
        private static long sNextId;
        private readonly IntPtr mNative = new IntPtr(System.Threading.Interlocked.Increment(ref sNextId));

        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        /// <summary>A distinct handle per texture; nothing is behind it.</summary>
        public IntPtr GetNativeTexturePtr()
        {
            return mNative;
        }
    }

    /// <summary>Keeps its pixels in memory (allocated on first use); nothing is uploaded or drawn.</summary>
    public class Texture2D : Texture
    {
        private Color32[] mPixels;
        private readonly bool mMipmap;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false)
        {
        }

        /// <summary>
        /// The linear argument is ignored in this stub; Unity would treat the pixel data as linear
        /// rather than sRGB.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            base.width = width;
            base.height = height;
            this.format = format;
            mMipmap = mipmap;
        }

        public TextureFormat format { get; private set; }

        public int mipmapCount
        {
            get
            {
                int n = 1;
                for (int s = Math.Max(width, height); mMipmap && s > 1; s >>= 1)
                    n++;
                return n;
            }
        }

        private Color32[] Pixels
        {
            get { return mPixels ?? (mPixels = new Color32[width * height]); }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])Pixels.Clone();
        }

        /// <summary>The pixels of that mip level, each the average of the block it covers.</summary>
        public Color32[] GetPixels32(int miplevel)
        {
            if (miplevel == 0)
                return GetPixels32();
            int w = Math.Max(1, width >> miplevel), h = Math.Max(1, height >> miplevel);
            int bw = Math.Max(1, width / w), bh = Math.Max(1, height / h);
            Color32[] r = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color sum = new Color(0, 0, 0, 0);
                    for (int j = 0; j < bh; j++)
                        for (int i = 0; i < bw; i++)
                            sum += Pixels[(y * bh + j) * width + x * bw + i];
                    r[y * w + x] = sum / (bw * bh);
                }
            return r;
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, Pixels, Pixels.Length);
        }

        public Color[] GetPixels()
        {
            return Array.ConvertAll(Pixels, c => (Color)c);
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < Pixels.Length; i++)
                Pixels[i] = colors[i];
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity clamps
        /// or repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
                Pixels[y * width + x] = color;
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>
        /// The pixels stay readable in this stub even when makeNoLongerReadable is true; Unity
        /// frees its copy, and later reads of the pixels fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        public bool Resize(int width, int height)
        {
            base.width = width;
            base.height = height;
            mPixels = null;
            return true;
        }

        /// <summary>Nothing is ever drawn, so the area read is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.clear);
        }

        /// <summary>Takes the size of a PNG or JPEG image; its pixels are not decoded and stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!PngSize(data, out w, out h) && !JpegSize(data, out w, out h))
                return false;
            Resize(w, h);
            return true;
        }

        internal static bool PngSize(byte[] d, out int w, out int h)
        {
            w = h = 1;
            if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G')
                return false;
            w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
            h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
            return true;
        }

        private static bool JpegSize(byte[] d, out int w, out int h)
        {
            w = h = 1;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return false;
            for (int i = 2; i + 9 < d.Length && d[i] == 0xFF; i += 2 + (d[i + 2] << 8 | d[i + 3]))
            {
                int m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
            }
            return false;
        }

        /// <summary>The pixels as an 8-bit RGBA PNG (rows top first, as Unity's bottom-up rows are flipped).</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = Pixels[y * width + x];
                        z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                    }
                }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            Put(ihdr, 0, (uint)width);
            Put(ihdr, 4, (uint)height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Put(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[data.Length + 12];
            Put(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
                b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            Put(b, data.Length + 8, ~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width;
            base.height = height;
            this.depth = depth;
            this.format = format;
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public static RenderTexture active { get; set; }

        public RenderTextureFormat format { get; set; }
        public int depth { get; set; }
        public bool isPowerOfTwo { get; set; }

        public void DiscardContents()
        {
        }

        public void MarkRestoreExpected()
        {
        }
    }

    /// <summary>The stand-in has no shader files: any name is found, and its shaders take any property.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> sGlobals = new Dictionary<string, object>();

        public static Shader Find(string name)
        {
            Shader s;
            if (!sShaders.TryGetValue(name, out s) || !s)
            {
                s = new Shader();
                s.name = name;
                sShaders[name] = s;
            }
            return s;
        }

        public static void SetGlobalColor(string propertyName, Color color) { sGlobals[propertyName] = color; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> mProperties = new Dictionary<string, object>();
        private readonly HashSet<string> mKeywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mProperties = new Dictionary<string, object>(source.mProperties);
            mKeywords = new HashSet<string>(source.mKeywords);
        }

        private Material() : this((Shader)null)
        {
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        private T Get<T>(string name)
        {
            object v;
            return mProperties.TryGetValue(name, out v) && v is T ? (T)v : default(T);
        }

        public bool HasProperty(string propertyName) { return true; }
        public void SetTexture(string propertyName, Texture texture) { mProperties[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName); }
        public void SetFloat(string propertyName, float value) { mProperties[propertyName] = value; }
        public void SetColor(string propertyName, Color color) { mProperties[propertyName] = color; }
        /// <summary>
        /// A color that was never set gives default(Color), all zeros, in this stub; Unity gives
        /// the value the shader declares for the property.
        /// </summary>
        public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
        public void SetVector(string propertyName, Vector4 vector) { mProperties[propertyName] = vector; }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { mProperties[propertyName] = matrix; }
        public void EnableKeyword(string keyword) { mKeywords.Add(keyword); }
        public void DisableKeyword(string keyword) { mKeywords.Remove(keyword); }

        /// <summary>Nothing is drawn; the pass is always there.</summary>
        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// This stub keeps the arrays and returns them as given, and never checks triangle indices
        /// against the vertices; Unity returns copies and rejects out-of-range indices.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; }
        public Vector2[] uv2 { get; set; }
        public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }
        public Color[] colors { get; set; }
        public Vector4[] tangents { get; set; }

        public void MarkDynamic()
        {
        }

        public void Optimize()
        {
        }
    }


    public sealed class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }


        /// <summary>From the object's position and rotation, looking down -z as Unity's cameras do.</summary>
        public Matrix4x4 cameraToWorldMatrix
        {
            get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)); }
        }

        /// <summary>The first live camera tagged "MainCamera", else the first live camera.</summary>
        public static Camera main
        {
            // Falling back to an untagged camera is a rule of this stub only; Unity gives null
            // when no enabled camera is tagged MainCamera.
            get
            {
                Camera first = null;
                foreach (GameObject go in PlayerLoop.Objects)
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c == null || !c.isActiveAndEnabled)
                        continue;
                    if (go.tag == "MainCamera")
                        return c;
                    if (first == null)
                        first = c;
                }
                return first;
            }
        }

        public void Render()
        {
        }
    }

    /// <summary>Immediate-mode drawing: every call is accepted and nothing is drawn.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord(Vector3 v) { }
        public static void TexCoord2(float x, float y) { }
        public static void Color(Color c) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadIdentity() { }
        public static void LoadOrtho() { }
        public static void LoadPixelMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Viewport(Rect pixelRect) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
        public static void Flush() { }

        /// <summary>As on OpenGL: the projection needs no change.</summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture)
        {
            return proj;
        }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt)
        {
            RenderTexture.active = rt;
        }

        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
        }

        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation)
        {
        }
    }

    /// <summary>A sound of that name; its data is not read, so it lasts no time.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get { return samples / (float)frequency; } }
        public int samples { get; private set; }
        /// <summary>
        /// Frequency and channel count are fixed values in this stub; Unity reports those of the
        /// clip's own data.
        /// </summary>
        public int frequency { get { return 44100; } }
        public int channels { get { return 2; } }
    }

    public sealed class AnimationClip : Object
    {
    }

    /// <summary>Plays nothing: a sound counts as playing from Play until Stop or, unless it loops, its clip's end.</summary>
    public sealed class AudioSource : Behaviour
    {
        private bool mPlaying;
        private float mStarted;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// timeSamples never advances during play in this stub, unlike Unity, where it follows the
        /// playback position.
        /// </summary>
        public int timeSamples { get; set; }

        public bool isPlaying
        {
            get { return mPlaying && (loop || clip != null && Time.time - mStarted < clip.length); }
        }

        public void Play()
        {
            mPlaying = true;
            mStarted = Time.time;
        }

        public void Stop()
        {
            mPlaying = false;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
