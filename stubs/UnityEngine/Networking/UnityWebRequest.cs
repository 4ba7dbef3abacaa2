// Stand-in for the game engine's UnityWebRequest: real HTTP through HttpClient. The request runs
// on a worker thread; its result (response code, body, error text) is handed to the main thread
// before the operation reports isDone, as the engine does. Error texts follow the engine's
// ("Cannot connect to destination host", "Cannot resolve destination host", "HTTP/1.1 404 Not
// Found").
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal void Finish() => Complete();
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data
        {
            get
            {
                using var content = new FormUrlEncodedContent(fields);
                return content.ReadAsByteArrayAsync().Result;
            }
        }
    }

    public class DownloadHandler : IDisposable
    {
        private byte[] received = Array.Empty<byte>();

        public bool isDone { get; internal set; }
        public virtual byte[] data => received;
        public virtual string text => Encoding.UTF8.GetString(received);

        internal virtual void Receive(byte[] bytes)
        {
            received = bytes;
            isDone = true;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Writes what is received to a file.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string path;

        public DownloadHandlerFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// This flag is stored but never read in this stub, and the file is written only once the
        /// whole body has arrived; in Unity, setting it deletes the partly written file when the
        /// request is aborted.
        /// </summary>
        public bool removeFileOnAbort { get; set; }

        internal override void Receive(byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, bytes);
            isDone = true;
        }

        /// <summary>
        /// Both give null in this stub, whereas Unity throws NotSupportedException because raw data
        /// access is not supported for a file download.
        /// </summary>
        public override byte[] data => null;
        public override string text => null;
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private CancellationTokenSource cancel;
        private UnityWebRequestAsyncOperation operation;

        public UnityWebRequest() { }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri => new Uri(url);
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// In this stub, progress jumps from 0 to 1 at completion and downloadedBytes is set only
        /// then, while Unity reports intermediate values as the transfer runs.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
        public float uploadProgress => isDone ? 1f : 0f;
        public ulong downloadedBytes { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var upload = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out string v) ? v : null;

        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out string v) ? v : null;

        public Dictionary<string, string> GetResponseHeaders() => new Dictionary<string, string>(responseHeaders);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            cancel = new CancellationTokenSource();
            if (timeout > 0)
                cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            string requestUrl = url;
            CancellationToken token = cancel.Token;
            new Thread(() => Run(requestUrl, token)) { IsBackground = true, Name = "UnityWebRequest" }.Start();
            return operation;
        }

        private void Run(string requestUrl, CancellationToken token)
        {
            long code = 0;
            string errorText = null;
            Result outcome;
            byte[] body = Array.Empty<byte>();
            var headers = new Dictionary<string, string>();
            try
            {
                using var handler = new HttpClientHandler { AllowAutoRedirect = redirectLimit > 0, MaxAutomaticRedirections = Math.Max(1, redirectLimit) };
                CertificateHandler certificates = certificateHandler;
                if (certificates != null)
                    handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificate != null && certificates.Validate(certificate.RawData);
                using var client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                using var request = new HttpRequestMessage(new HttpMethod(method), requestUrl);
                if (uploadHandler?.data != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null)
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var pair in requestHeaders)
                    if (!request.Headers.TryAddWithoutValidation(pair.Key, pair.Value))
                        request.Content?.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                using HttpResponseMessage response = client.SendAsync(request, token).GetAwaiter().GetResult();
                code = (long)response.StatusCode;
                foreach (var h in response.Headers)
                    headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers)
                    headers[h.Key] = string.Join(", ", h.Value);
                body = response.Content.ReadAsByteArrayAsync(token).GetAwaiter().GetResult();
                if (code >= 400)
                {
                    outcome = Result.ProtocolError;
                    errorText = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                }
                else
                    outcome = Result.Success;
            }
            catch (OperationCanceledException)
            {
                outcome = Result.ConnectionError;
                errorText = timeout > 0 && !aborted ? "Request timeout" : "Request aborted";
            }
            catch (Exception e)
            {
                outcome = Result.ConnectionError;
                errorText = Describe(e);
            }
            EngineLoop.Post(() =>
            {
                responseCode = code;
                error = errorText;
                result = outcome;
                foreach (var pair in headers)
                    responseHeaders[pair.Key] = pair.Value;
                downloadedBytes = (ulong)body.Length;
                if (outcome != Result.ConnectionError)
                    downloadHandler?.Receive(body);
                isDone = true;
                operation.Finish();
            });
        }

        private static string Describe(Exception e)
        {
            for (Exception inner = e; inner != null; inner = inner.InnerException)
                if (inner is SocketException socket)
                {
                    if (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.NoData || socket.SocketErrorCode == SocketError.TryAgain)
                        return "Cannot resolve destination host";
                    return "Cannot connect to destination host";
                }
            if (e is HttpRequestException http && http.HttpRequestError == HttpRequestError.NameResolutionError)
                return "Cannot resolve destination host";
            if (e is HttpRequestException h2 && h2.HttpRequestError == HttpRequestError.SecureConnectionError)
                return "Unable to complete SSL connection";
            return e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
        }

        private volatile bool aborted;

        public void Abort()
        {
            aborted = true;
            cancel?.Cancel();
        }

        /// <summary>
        /// This stub has no disposeUploadHandlerOnDispose and never disposes the upload handler,
        /// unlike Unity, which by default disposes it along with the request.
        /// </summary>
        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose)
                downloadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose)
                certificateHandler?.Dispose();
            cancel?.Dispose();
        }
    }
}
