// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest, sending the request through System.Net.Http.HttpClient
// (file:// URLs are read from disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// The shared HttpClient keeps its default 100-second timeout, after which Send reports
        /// Request timeout, while Unity's UnityWebRequest.timeout defaults to 0, meaning no
        /// timeout.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient();

        private UnityWebRequestAsyncOperation m_Op;
        private CancellationTokenSource m_Cts;
        private long m_Received;
        private long m_Length = -1;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public bool isDone { get { return m_Op != null && m_Op.isDone; } }

        public float downloadProgress
        {
            get
            {
                if (isDone) return 1f;
                long length = Interlocked.Read(ref m_Length);
                return length > 0 ? (float)Interlocked.Read(ref m_Received) / length : 0f;
            }
        }

        public UnityWebRequest() { method = "GET"; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            string boundary = "----" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            void Write(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
            foreach (var section in multipartFormSections)
            {
                Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + section.sectionName + "\"");
                if (!string.IsNullOrEmpty(section.fileName)) Write("; filename=\"" + section.fileName + "\"");
                Write("\r\n");
                if (!string.IsNullOrEmpty(section.contentType)) Write("Content-Type: " + section.contentType + "\r\n");
                Write("\r\n");
                var data = section.sectionData ?? new byte[0];
                body.Write(data, 0, data.Length);
                Write("\r\n");
            }
            Write("--" + boundary + "--\r\n");
            var upload = new UploadHandlerRaw(body.ToArray()) { contentType = "multipart/form-data; boundary=" + boundary };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), upload);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be altered");
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Cts = new CancellationTokenSource();
            // Send runs on a thread-pool thread, so the result fields, the handler data and the
            // completion are set off the calling thread, while Unity finishes requests on its main
            // thread.
            Task.Run(() => Send(m_Cts.Token));
            return m_Op;
        }

        private async Task Send(CancellationToken ct)
        {
            try
            {
                // Unity 也读 file:// 地址：从磁盘读，没有的文件同 HTTP 一样答 404
                if (url.StartsWith("file://"))
                {
                    string path = url.Substring(7);
                    responseCode = File.Exists(path) ? 200 : 404;
                    if (responseCode == 404) error = "HTTP/1.1 404 Not Found";
                    if (downloadHandler != null) downloadHandler.ReceiveData(responseCode == 200 ? File.ReadAllBytes(path) : new byte[0]);
                }
                else
                using (var req = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (uploadHandler != null)
                    {
                        req.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                    }
                    using (var resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct))
                    {
                        responseCode = (long)resp.StatusCode;
                        Interlocked.Exchange(ref m_Length, resp.Content.Headers.ContentLength ?? -1);
                        var body = new MemoryStream();
                        using (var stream = await resp.Content.ReadAsStreamAsync(ct))
                        {
                            var buffer = new byte[16384];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, ct)) > 0)
                            {
                                body.Write(buffer, 0, n);
                                Interlocked.Add(ref m_Received, n);
                            }
                        }
                        if (responseCode >= 400)
                            error = "HTTP/" + resp.Version.ToString(2) + " " + responseCode + " " + resp.ReasonPhrase;
                        if (downloadHandler != null) downloadHandler.ReceiveData(body.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                if (ct.IsCancellationRequested) error = "Request aborted";
                else if (e is TaskCanceledException) error = "Request timeout";
                else if (e is HttpRequestException he && he.HttpRequestError == HttpRequestError.NameResolutionError) error = "Cannot resolve destination host";
                else if (e is HttpRequestException) error = "Cannot connect to destination host";
                else error = e.Message;
                if (downloadHandler != null) downloadHandler.OnAbort();
            }
            m_Op.Complete();
        }

        // 未完成时释放即中止请求
        public void Dispose()
        {
            // This only cancels an unfinished send and leaves the handlers as they are, while
            // Unity's Dispose also disposes the download and upload handlers unless
            // disposeDownloadHandlerOnDispose or disposeUploadHandlerOnDispose is cleared.
            if (m_Cts != null && !isDone) m_Cts.Cancel();
        }

        // 与 Unity 的 WWWTranscoder 一致：空格变 +，保留字符与非 ASCII 字节写成 %xx（小写）
        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == ' ') sb.Append('+');
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s)
        {
            return s == null ? null : System.Net.WebUtility.UrlDecode(s);
        }
    }
}
