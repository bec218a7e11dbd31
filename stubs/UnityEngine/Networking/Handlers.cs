// Stand-in for Unity's UnityEngine.Networking download/upload handlers and multipart sections.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        private byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }

        // 请求线程上收到整个响应体
        internal virtual void ReceiveData(byte[] body) { m_Data = body; }
        internal virtual void OnAbort() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string m_Path;

        public bool removeFileOnAbort { get; set; }

        public DownloadHandlerFile(string path)
        {
            m_Path = path;
        }

        internal override void ReceiveData(byte[] body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_Path)));
            File.WriteAllBytes(m_Path, body);
        }

        internal override void OnAbort()
        {
            if (removeFileOnAbort && File.Exists(m_Path)) File.Delete(m_Path);
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_Texture;

        /// <summary>
        /// The readable flag is ignored here; in Unity it decides whether the texture's pixels stay
        /// readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable)
        {
        }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && data != null)
                {
                    m_Texture = new Texture2D(2, 2);
                    m_Texture.LoadImage(data);
                }
                return m_Texture;
            }
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string m_Url;
        private readonly uint m_Crc;
        private AssetBundle m_Bundle;

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
            m_Url = url;
            m_Crc = crc;
        }

        // 空白资源包，以 url 命名；crc 不为 0 时须与下载内容的 CRC-32 相符，否则没有资源包
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Crc != 0 && data != null && System.IO.Hashing.Crc32.HashToUInt32(data) != m_Crc) return null;
                if (m_Bundle == null && data != null) m_Bundle = new AssetBundle { name = m_Url };
                return m_Bundle;
            }
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string m_Url;
        private AudioClip m_Clip;

        /// <summary>
        /// The audioType is ignored here, whereas Unity uses it to decode the downloaded audio.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            m_Url = url;
        }

        // 空白音频，以 url 命名
        public AudioClip audioClip
        {
            get
            {
                if (m_Clip == null && data != null) m_Clip = new AudioClip { name = m_Url };
                return m_Clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType), null);
        }
    }

    public class UploadHandler
    {
        private readonly byte[] m_Data;

        internal UploadHandler(byte[] data)
        {
            m_Data = data;
        }

        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) : base(data) { }
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data) { sectionName = name; sectionData = Encoding.UTF8.GetBytes(data); }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get { return null; } }
        public string contentType { get { return null; } }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name; sectionData = data; this.fileName = fileName; this.contentType = contentType;
        }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }
}
