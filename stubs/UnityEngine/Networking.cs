// Stand-in for the Unity engine's web requests (WWW and UnityEngine.Networking.UnityWebRequest): real HTTP through
// HttpClient, and file:// or plain paths read from disk. A request finishes on a later frame: the first frame after
// it was sent waits for the answer, so runs don't depend on the wall clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.StandIn
{
    class WebResult
    {
        public byte[] data = new byte[0];
        public string error;
        public long status;
    }

    static class Web
    {
        /// <summary>
        /// Requests give up after 30 seconds with "Request timeout", whereas Unity's default
        /// timeout of 0 sets no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        internal static Task<WebResult> Send(string method, string url, Dictionary<string, string> headers, byte[] body, string contentType)
        {
            if (url.StartsWith("file://") || !url.Contains("://"))
            {
                string path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url;
                var r = new WebResult();
                if (File.Exists(path)) { r.data = File.ReadAllBytes(path); r.status = 200; }
                else { r.error = "Cannot open file " + path; r.status = 404; }
                return Task.FromResult(r);
            }
            return Task.Run(async () =>
            {
                var r = new WebResult();
                try
                {
                    var msg = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null)
                    {
                        msg.Content = new ByteArrayContent(body);
                        if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    if (headers != null) foreach (var h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    HttpResponseMessage resp = await client.SendAsync(msg);
                    r.data = await resp.Content.ReadAsByteArrayAsync();
                    r.status = (long)resp.StatusCode;
                    if (!resp.IsSuccessStatusCode) r.error = "HTTP/1.1 " + r.status + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { r.error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host"; }
                return r;
            });
        }

        /// <summary>Done once a frame has passed since the request was sent; that frame waits for the answer.</summary>
        internal static bool Done(Task<WebResult> task, int sentFrame)
        {
            if (task == null || Engine.frameCount <= sentFrame) return false;
            // Unlike Unity, where isDone simply stays false until the answer arrives, this blocks
            // the calling frame for up to 35 seconds.
            try { task.Wait(TimeSpan.FromSeconds(35)); } catch (AggregateException) { }
            return task.IsCompleted;
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<WebResult> task;
        readonly int sentFrame;
        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            sentFrame = Engine.frameCount;
            task = Web.Send("GET", url, null, null, null);
        }

        public bool isDone => Web.Done(task, sentFrame);
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Unity reports fractional download progress; here it is only 0 or 1.
        /// </summary>
        public float progress => isDone ? 1 : 0;
        WebResult Result => isDone ? task.Result : new WebResult();
        public string error => isDone ? Result.error : null;
        public byte[] bytes => Result.data;
        public string text => System.Text.Encoding.UTF8.GetString(Result.data);
        public Texture2D texture
        {
            get { var t = new Texture2D(2, 2) { name = url }; t.LoadImage(bytes); return t; }
        }
        /// <summary>
        /// Builds the clip from the URL's file name alone, ignoring the downloaded bytes and all
        /// three arguments, whereas Unity decodes the audio.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType type) => AudioClip.Silent(Path.GetFileNameWithoutExtension(url));
        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] body;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { body = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Task<WebResult> task;
        int sentFrame;
        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// Every request gets a buffer here, even one built with this constructor, which in Unity
        /// leaves downloadHandler null.
        /// </summary>
        public DownloadHandler downloadHandler { get; } = new DownloadHandlerBuffer();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");
        public static UnityWebRequest Post(string url, string postData)
        {
            var r = new UnityWebRequest(url, "POST");
            r.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? "")))
                { contentType = "application/x-www-form-urlencoded" };
            return r;
        }
        public static UnityWebRequest Post(string url, Dictionary<string, string> formFields)
        {
            var r = new UnityWebRequest(url, "POST");
            var parts = new List<string>();
            if (formFields != null)
                foreach (var f in formFields) parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
            r.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(string.Join("&", parts)))
                { contentType = "application/x-www-form-urlencoded" };
            return r;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            sentFrame = Engine.frameCount;
            task = Web.Send(method, url, headers, uploadHandler?.body, uploadHandler?.contentType);
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.doneCheck = () => isDone;
            return op;
        }

        public bool isDone
        {
            get
            {
                if (!Web.Done(task, sentFrame)) return false;
                downloadHandler.bytes = task.Result.data;
                return true;
            }
        }
        public string error => isDone ? task.Result.error : null;
        public bool isNetworkError => isDone && task.Result.status == 0;
        public bool isHttpError => isDone && task.Result.status >= 400;
        public void Dispose() { }
    }
}
