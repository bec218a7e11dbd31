// Stand-in for Unity's asset types: TextAsset, Texture/Texture2D (+ImageConversion), Sprite, AudioClip, Font, AssetBundle.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public byte[] bytes { get { return m_Bytes; } }

        public string text
        {
            get { using (var r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd(); }
        }

        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept and no pixel data is allocated, unlike Unity, where a Texture2D of
        /// this size holds pixels.
        /// </summary>
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public static class ImageConversion
    {
        // 只读出 PNG/JPEG 头里的宽高，不解码像素
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.m_Width = BE(data, 16, 4);
                tex.m_Height = BE(data, 20, 4);
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    int m = data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        tex.m_Height = BE(data, i + 5, 2);
                        tex.m_Width = BE(data, i + 7, 2);
                        return true;
                    }
                    if (m == 0xFF || m == 0xD8 || (m >= 0xD0 && m <= 0xD7)) { i++; continue; }
                    i += 2 + BE(data, i + 2, 2);
                }
            }
            return false;
        }

        static int BE(byte[] d, int at, int n)
        {
            int v = 0;
            for (int k = 0; k < n; k++) v = (v << 8) | d[at + k];
            return v;
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : "" };
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public enum AudioType { WAV = 20 }

    public class Font : Object { }

    // 只有长度和片段末尾的一个动画事件（方法名），循环播放
    public class AnimationClip : Object
    {
        internal float m_Length;
        internal string m_Event;
    }

    public sealed class AssetBundle : Object
    {
        internal AssetBundle() { }
    }
}
