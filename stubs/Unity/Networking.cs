// Stand-in for the Unity engine: UnityWebRequest and its handlers, WWW and WWWForm, over one HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        internal Task task;
        long received, length;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string url, WWWForm form) =>
            new UnityWebRequest(url, "POST") { uploadHandler = form.Upload(), downloadHandler = new DownloadHandlerBuffer() };

        public string url { get; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public float downloadProgress => task.IsCompleted ? 1 : length > 0 ? (float)received / length : 0;

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        // The HTTP work runs on a task; the game reads the fields on the main thread once isDone.
        // The setting WEB_BASE_URL sends it to that address, keeping the path and query.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var (target, body, type, download, extra) = (url, uploadHandler?.data, uploadHandler?.contentType, downloadHandler, headers.ToArray());
            task = Task.Run(async () =>
            {
                try
                {
                    var baseUrl = Environment.GetEnvironmentVariable("WEB_BASE_URL");
                    if (!string.IsNullOrEmpty(baseUrl)) target = baseUrl.TrimEnd('/') + new Uri(target).PathAndQuery;
                    using var message = new HttpRequestMessage(new HttpMethod(method), target);
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", type ?? "application/octet-stream");
                    }
                    foreach (var h in extra)
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        {
                            message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                            message.Content.Headers.Remove(h.Key);
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead);
                    length = response.Content.Headers.ContentLength ?? -1;
                    using var stream = await response.Content.ReadAsStreamAsync();
                    var data = new MemoryStream();
                    var buffer = new byte[16384];
                    for (int n; (n = await stream.ReadAsync(buffer)) > 0; received += n) data.Write(buffer, 0, n);
                    if (download != null) download.data = data.ToArray();
                    isHttpError = (int)response.StatusCode >= 400;
                    if (isHttpError) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.InnerException is SocketException { SocketErrorCode: SocketError.HostNotFound }
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
                    isNetworkError = true;
                }
            });
            return new UnityWebRequestAsyncOperation(task);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Dispose frees the request's native
        /// resources and its handlers. Here the task is untouched and the handlers stay readable.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task task;
        internal UnityWebRequestAsyncOperation(Task task) => this.task = task;
        public override bool isDone => task.IsCompleted;
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] data;
        internal string contentType;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }
}

namespace UnityEngine
{
    // Fields alone go url-encoded; with binary data the form is multipart.
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string type)> parts = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => parts.Add((fieldName, contents, fileName, mimeType));

        internal UploadHandlerRaw Upload()
        {
            HttpContent content;
            if (parts.All(p => p.file == null))
                content = new FormUrlEncodedContent(parts.Select(p => new KeyValuePair<string, string>(p.name, Encoding.UTF8.GetString(p.data))));
            else
            {
                var multipart = new MultipartFormDataContent();
                foreach (var p in parts)
                {
                    var part = new ByteArrayContent(p.data);
                    if (p.file == null) multipart.Add(part, p.name);
                    else { part.Headers.TryAddWithoutValidation("Content-Type", p.type); multipart.Add(part, p.name, p.file); }
                }
                content = multipart;
            }
            return new UploadHandlerRaw(content.ReadAsByteArrayAsync().Result) { contentType = content.Headers.ContentType.ToString() };
        }
    }

    // A yieldable request, waited on in coroutines like UnityWebRequest's operation.
    public class WWW : AsyncOperation, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url, WWWForm form)
        {
            request = UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }

        public override bool isDone => request.task.IsCompleted;
        public string error => request.error;
        public string text => request.downloadHandler.text;
        public void Dispose() => request.Dispose();
    }
}
