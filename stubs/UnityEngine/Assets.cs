// Stand-in for the Unity engine's asset types (not the engine): textures, materials, meshes, sounds, fonts, text
// assets, shaders and sprites keep the values set on them; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
    public enum TextureFormat {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36, ETC2_RGBA8 = 47
    }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture {
        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// Answers true for any non-empty data and leaves width, height and pixels as they were,
        /// unlike Unity, which decodes PNG or JPG data and resizes the texture.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        // Packs the textures into rows of the atlas; answers each one's UV rectangle.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable) {
            Rect[] r = new Rect[textures.Length];
            int x = 0, y = 0, row = 0, w = 0, h = 0;
            var pos = new List<int[]>();
            foreach (Texture2D t in textures) {
                if (x > 0 && x + t.width > maximumAtlasSize) { x = 0; y += row + padding; row = 0; }
                pos.Add(new[] { x, y, t.width, t.height });
                x += t.width + padding; row = Math.Max(row, t.height);
                w = Math.Max(w, x); h = Math.Max(h, y + row);
            }
            width = Math.Max(1, w); height = Math.Max(1, h);
            for (int i = 0; i < r.Length; i++) {
                r[i] = new Rect((float)pos[i][0] / width, (float)pos[i][1] / height, (float)pos[i][2] / width, (float)pos[i][3] / height);
            }
            return r;
        }
    }

    public sealed class RenderTexture : Texture {
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
        public void DiscardContents() { }
    }

    public sealed class Shader : Object {
        Shader() { }
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which gives null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; foreach (var kv in source.textures) textures[kv.Key] = kv.Value; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        /// <summary>
        /// Answers from a fixed pair of names and the textures set on it, not from the shader's
        /// properties as Unity does.
        /// </summary>
        public bool HasProperty(string name) { return name == "_Color" || name == "_MainTex" || textures.ContainsKey(name); }
    }

    public sealed class Mesh : Object {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public sealed class AudioClip : Object {
        AudioClip() { }
        public float length { get; set; }
    }

    public sealed class Font : Object { }

    public sealed class AssetBundle : Object { }

    public class TextAsset : Object {
        public TextAsset() { }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public byte[] bytes { get; internal set; } = new byte[0];
    }

    public sealed class Sprite : Object {
        Sprite() { }
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }
}
