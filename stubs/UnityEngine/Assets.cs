// Stand-in for the Unity engine (UnityEngine.Sprite, Texture, Texture2D, RenderTexture, Material, Shader, AudioClip): assets that keep their values.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int w = 2, h = 2;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] px;
        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; }
        Color[] Pixels => px ??= new Color[w * h];

        public Color GetPixel(int x, int y) => Pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];
        /// <summary>
        /// Empty in this stub, whereas Unity compresses the texture's data in place.
        /// </summary>
        public void Compress(bool highQuality) { }
        public bool Reinitialize(int width, int height) { w = width; h = height; px = null; return true; }

        // Reads the size from a PNG (IHDR) or JPEG (SOF) header; the pixels stay blank.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Reinitialize(BE(data, 16), BE(data, 20));
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    int m = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        Reinitialize(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]);
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
        static int BE(byte[] d, int o) => d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3];
    }

    internal static class Png
    {
        static uint[] table;
        static uint Crc(byte[] b, int off, int len, uint c = 0xFFFFFFFF)
        {
            if (table == null)
            {
                table = new uint[256];
                for (uint n = 0; n < 256; n++) { uint k = n; for (int i = 0; i < 8; i++) k = (k & 1) != 0 ? 0xEDB88320 ^ (k >> 1) : k >> 1; table[n] = k; }
            }
            for (int i = off; i < off + len; i++) c = table[(c ^ b[i]) & 0xFF] ^ (c >> 8);
            return c;
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, buf, 0);
            Array.Copy(data, 0, buf, 4, data.Length);
            Int(s, data.Length); s.Write(buf, 0, buf.Length); Int(s, (int)~Crc(buf, 0, buf.Length));
        }
        static void Int(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        // raw: filter byte 0 then RGBA bytes, per row from the top.
        internal static byte[] Encode(int w, int h, byte[] raw)
        {
            var o = new MemoryStream();
            o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var hdr = new MemoryStream(); Int(hdr, w); Int(hdr, h); hdr.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(o, "IHDR", hdr.ToArray());
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
            Chunk(o, "IDAT", z.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
        internal static byte[] Blank(int w, int h) => Encode(w, h, new byte[(w * 4 + 1) * h]);
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        Sprite() { texture = new Texture2D(2, 2); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// Rect, pivot and pixelsPerUnit are ignored in this stub, and the sprite keeps only the
        /// texture and its name. Unity uses all three to shape the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture is null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public sealed class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Gives a new shader for any name in this stub, whereas Unity returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
        Material() { shader = Shader.Find("Standard"); }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        T Get<T>(string n, T d) => props.TryGetValue(n, out var v) && v is T t ? t : d;
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => Get(n, Color.white);
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        /// <summary>
        /// Length, channel count, frequency and stream are ignored here, so the clip keeps only its
        /// name. Unity builds the clip from them.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }
}
