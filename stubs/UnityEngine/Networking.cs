// Engine stand-in: UnityEngine.Networking (UnityWebRequest, download/upload handlers, UnityWebRequestTexture) and UnityEngine's
// WWW/WWWForm. Real HTTP through HttpClient on a background task, file:// read from disk; the yield instruction polls the task
// on the main thread, where the result is handed over. No Unity code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal virtual void Receive(byte[] bytes) { }
        public void Dispose() { }
    }
    /// <summary>
    /// Receive is not overridden, so the response body is dropped and there is no data or text to
    /// read. Unity's DownloadHandlerBuffer keeps the downloaded bytes and exposes them as data and
    /// text.
    /// </summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] bytes)
        {
            var t = new Texture2D(2, 2);
            texture = bytes != null && t.LoadImage(bytes) ? t : null;
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request made through this client, including WWW's, is cut off after 30 seconds and
        /// then reports "Request timeout". Unity's UnityWebRequest applies no timeout unless its
        /// timeout property is set, and this stub has no such property.
        /// </summary>
        internal static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        Task<(long code, byte[] body, string error)> task;
        long responseCode;

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        bool isDone;

        public UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Fetch(url, null);
            return new UnityWebRequestAsyncOperation { doneCheck = Poll };
        }

        // Main thread: hands the finished task's result to the request and its download handler.
        bool Poll()
        {
            if (isDone) return true;
            if (task == null || !task.IsCompleted) return false;
            (long code, byte[] body, string err) = task.Result;
            responseCode = code;
            isNetworkError = code == 0;
            error = err ?? (code >= 400 ? "HTTP/1.1 " + code : null);
            (downloadHandler ??= new DownloadHandlerBuffer()).Receive(body);
            isDone = true;
            return true;
        }

        internal static async Task<(long, byte[], string)> Fetch(string url, HttpContent content)
        {
            try
            {
                if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring(7));
                    return File.Exists(path) ? (200L, await File.ReadAllBytesAsync(path), (string)null) : (0L, null, "Cannot connect to destination host");
                }
                var req = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content };
                using HttpResponseMessage res = await http.SendAsync(req);
                return ((long)res.StatusCode, await res.Content.ReadAsByteArrayAsync(), null);
            }
            catch (Exception e) { return (0L, null, e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host"); }
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string type)> parts = new List<(string, byte[], string, string)>();
        bool binary;
        public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            binary = true;
            parts.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }
        internal HttpContent Content()
        {
            if (!binary)
            {
                var kv = new List<KeyValuePair<string, string>>();
                foreach (var p in parts) kv.Add(new KeyValuePair<string, string>(p.name, Encoding.UTF8.GetString(p.data)));
                return new FormUrlEncodedContent(kv);
            }
            var m = new MultipartFormDataContent();
            foreach (var p in parts)
            {
                if (p.file == null) { m.Add(new StringContent(Encoding.UTF8.GetString(p.data)), p.name); continue; }
                var b = new ByteArrayContent(p.data);
                b.Headers.TryAddWithoutValidation("Content-Type", p.type);
                m.Add(b, p.name, p.file);
            }
            return m;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<(long code, byte[] body, string error)> task;
        (long code, byte[] body, string error) result;
        bool done;

        public WWW(string url, WWWForm form) { task = UnityWebRequest.Fetch(url, form.Content()); }

        bool isDone
        {
            get
            {
                if (!done && task.IsCompleted) { result = task.Result; done = true; }
                return done;
            }
        }
        public override bool keepWaiting => !isDone;
        public byte[] bytes => isDone ? result.body : null;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        public string error => !isDone ? null : result.error ?? (result.code >= 400 ? result.code + " " + (System.Net.HttpStatusCode)result.code : null);
        public void Dispose() { }
    }
}
