// Stand-in for the Unity engine's web requests (UnityEngine.Networking's UnityWebRequest and handlers, WWW, WWWForm): real HTTP through one shared HttpClient, off the frame thread.
using System;
using System.IO;
using System.Net.Http;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] payload;
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public class DownloadHandler
    {
        internal byte[] received;
        public byte[] data => received;
        /// <summary>
        /// Always decoded as UTF-8, whatever charset the response's Content-Type names, unlike
        /// Unity, which honours that charset.
        /// </summary>
        public string text => received == null ? null : Encoding.UTF8.GetString(received);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { if (webRequest.isDone) Finish(); return base.isDone; } }
    }

    public class UnityWebRequest
    {
        /// <summary>
        /// Unity has no timeout by default, but every request here shares this client's default
        /// 100-second timeout, which Run then reports as a network error reading "Request timeout".
        /// </summary>
        internal static readonly HttpClient client = new HttpClient();
        internal static int inFlight;
        // This machine's name lookup: a server name fixed in the game's code may be routed to an address here (the host's
        // --route NAME=127.0.0.1:PORT); the request then goes there over plain http.
        public static readonly Dictionary<string, string> routes = new Dictionary<string, string>();

        volatile bool done;
        UnityWebRequestAsyncOperation operation;

        public string method { get; set; } = "GET";
        public string url { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => done && !isNetworkError && responseCode >= 400;
        public bool isDone => done;

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation and sends nothing, whereas Unity throws
            // InvalidOperationException when a request is sent again.
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            System.Threading.Interlocked.Increment(ref inFlight);
            Task.Run(Run);
            return operation;
        }

        async Task Run()
        {
            try
            {
                var uri = new Uri(url);
                var msg = new HttpRequestMessage(new HttpMethod(method), routes.TryGetValue(uri.Host, out string to) ? "http://" + to + uri.PathAndQuery : url);
                if (uploadHandler != null && uploadHandler.payload != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.payload);
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                using (HttpResponseMessage resp = await client.SendAsync(msg).ConfigureAwait(false))
                {
                    responseCode = (long)resp.StatusCode;
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (downloadHandler != null) downloadHandler.received = body;
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
            }
            done = true;
            System.Threading.Interlocked.Decrement(ref inFlight);
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0) fields.Append('&');
            fields.Append(System.Net.WebUtility.UrlEncode(fieldName)).Append('=').Append(System.Net.WebUtility.UrlEncode(value ?? ""));
        }

        public byte[] data => Encoding.UTF8.GetBytes(fields.ToString());
    }

    public class WWW
    {
        readonly Networking.UnityWebRequest request;
        byte[] fileBytes;
        string fileError;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { fileBytes = File.ReadAllBytes(new Uri(url).LocalPath); }
                catch (Exception e) { fileError = e.Message; }
                return;
            }
            request = new Networking.UnityWebRequest(url, form == null ? "GET" : "POST", new Networking.DownloadHandlerBuffer(), null);
            if (form != null)
                request.uploadHandler = new Networking.UploadHandlerRaw(form.data) { contentType = "application/x-www-form-urlencoded" };
            request.SendWebRequest();
        }

        public bool isDone => request == null || request.isDone;
        public string error => request == null ? fileError : (request.isDone ? request.error : null);
        public byte[] bytes => request == null ? fileBytes : (request.isDone ? request.downloadHandler.data : null);
        public string text { get { byte[] b = bytes; return b == null ? "" : Encoding.UTF8.GetString(b); } }

        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                if (b == null) return null;
                var t = new Texture2D(2, 2);
                t.LoadImage(b);
                return t;
            }
        }
    }
}
