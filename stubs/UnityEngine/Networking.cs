// Stand-in for the Unity engine: WWW, WWWForm and UnityWebRequest, doing real HTTP, synchronously, when the request is made.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
            => files.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

        /// <summary>URL-encoded fields, or multipart when binary data was added.</summary>
        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var m = new MultipartFormDataContent();
            foreach (var f in fields) m.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            foreach (var f in files)
            {
                var b = new ByteArrayContent(f.data);
                b.Headers.ContentType = new MediaTypeHeaderValue(f.mime);
                m.Add(b, f.name, f.file);
            }
            return m;
        }
    }

    /// <summary>The HTTP done by WWW and UnityWebRequest: synchronous, so the request has completed when it is made.</summary>
    static class Http
    {
        /// <summary>
        /// One shared client with its default timeout, so a request made from game code can block
        /// the frame for up to 100 seconds, whereas Unity's requests run in the background.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        internal static (byte[] bytes, long code, string status, bool networkError) Send(string url, WWWForm form)
        {
            try
            {
                var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) req.Content = form.Content();
                using var resp = client.Send(req);
                var bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                return (bytes, (long)resp.StatusCode, (int)resp.StatusCode + " " + resp.ReasonPhrase, false);
            }
            catch (Exception e)
            {
                // Any thrown failure (no connection, bad address, timeout) gives no bytes, code 0
                // and the .NET exception's message as the error text, not Unity's own wording.
                return (new byte[0], 0, e.InnerException?.Message ?? e.Message, true);
            }
        }
    }

    public class WWW
    {
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>Null on success; the status ("404 Not Found") or the failure's message otherwise.</summary>
        public string error { get; }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            var r = Http.Send(url, form);
            bytes = r.bytes;
            error = r.networkError || r.code >= 400 ? r.status : null;
        }

        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public byte[] data => bytes;
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var t = new Texture2D(8, 8);
            t.LoadImage(www.downloadHandler.data);
            return t;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        public string url { get; }
        readonly WWWForm form;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public string error { get; private set; }

        internal UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

        /// <summary>Does the request now; the operation returned is already done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var r = Http.Send(url, form);
            downloadHandler.bytes = r.bytes;
            error = r.networkError ? r.status : r.code >= 400 ? "HTTP/1.1 " + r.status : null;
            return new UnityWebRequestAsyncOperation();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, null) { downloadHandler = new DownloadHandlerTexture() };
    }
}
