// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (the engine can't be had here): real HTTP through
// HttpClient, local files for file:// URLs and bare absolute paths. The exchange runs in the background; the
// request is seen done at a frame boundary, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            /// <summary>
            /// This stub never produces DataProcessingError, which Unity reports when a valid
            /// response's data fails to process.
            /// </summary>
            DataProcessingError
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";

        /// <summary>
        /// This stub has no timeout property, so requests never time out, as in Unity when its
        /// timeout is left at the default 0.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = true })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private Dictionary<string, string> m_ResponseHeaders;
        private UnityWebRequestAsyncOperation m_Operation;
        private long m_BytesReceived;
        private long m_ContentLength = -1;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        private UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        #region Requests
        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT)
            {
                uploadHandler = new UploadHandlerRaw(bodyData),
                downloadHandler = new DownloadHandlerBuffer()
            };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            if (formData == null)
                return request;
            byte[] data = formData.data;
            if (data.Length > 0)
                request.uploadHandler = new UploadHandlerRaw(data);
            foreach (KeyValuePair<string, string> header in formData.headers)
                request.SetRequestHeader(header.Key, header.Value);
            return request;
        }
        #endregion

        #region Properties
        public string url { get; set; }

        public string method { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public Result result { get; private set; }

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public bool isDone
        {
            get { return m_Operation != null && m_Operation.isDone; }
        }

        public float downloadProgress
        {
            get
            {
                if (isDone)
                    return 1f;
                long length = Interlocked.Read(ref m_ContentLength);
                if (length <= 0)
                    return 0f;
                return Math.Min(1f, (float)Interlocked.Read(ref m_BytesReceived) / length);
            }
        }
        #endregion

        #region Headers
        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null)
                throw new ArgumentException("Cannot set a Request header with a null");
            m_RequestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            if (m_ResponseHeaders == null)
                return null;
            return m_ResponseHeaders.TryGetValue(name, out string value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return m_ResponseHeaders;
        }
        #endregion

        #region Sending
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be modified");
            m_Operation = new UnityWebRequestAsyncOperation();
            result = Result.InProgress;
            Task<Outcome> exchange = Task.Run(() => ExchangeAsync(m_Cancel.Token));
            WebRequestRunner.Run(Finish(exchange));
            return m_Operation;
        }

        /// <summary>
        /// This stub has no Abort(), which Unity offers as a separate way to cancel; Dispose only
        /// cancels the exchange here.
        /// </summary>
        public void Dispose()
        {
            if (!m_Cancel.IsCancellationRequested)
                m_Cancel.Cancel();
        }

        private IEnumerator Finish(Task<Outcome> exchange)
        {
            while (!exchange.IsCompleted)
                yield return null;
            Outcome outcome = exchange.Result;
            responseCode = outcome.code;
            m_ResponseHeaders = outcome.headers;
            error = outcome.error;
            result = outcome.result;
            if (downloadHandler != null)
                downloadHandler.m_Data = outcome.body ?? new byte[0];
            m_Operation.Complete();
        }

        private sealed class Outcome
        {
            internal Result result;
            internal long code;
            internal string error;
            internal Dictionary<string, string> headers;
            internal byte[] body;
        }

        private async Task<Outcome> ExchangeAsync(CancellationToken token)
        {
            try
            {
                string path = LocalPath(url);
                if (path != null)
                    return await ReadFileAsync(path, token);
                return await SendHttpAsync(token);
            }
            catch (OperationCanceledException)
            {
                return new Outcome { result = Result.ConnectionError, error = "Request aborted" };
            }
            catch (HttpRequestException e)
            {
                return new Outcome { result = Result.ConnectionError, error = ConnectionErrorText(e) };
            }
            catch (UriFormatException)
            {
                return new Outcome { result = Result.ConnectionError, error = "Malformed URL" };
            }
            catch (Exception e)
            {
                bool unreadable = e is IOException || e is UnauthorizedAccessException;
                return new Outcome { result = Result.ConnectionError, error = unreadable ? "Cannot connect to destination host" : e.Message };
            }
        }

        private static string ConnectionErrorText(HttpRequestException e)
        {
            switch (e.HttpRequestError)
            {
                case HttpRequestError.NameResolutionError:
                    return "Cannot resolve destination host";
                case HttpRequestError.SecureConnectionError:
                    return "Unable to complete SSL connection";
                case HttpRequestError.ResponseEnded:
                    return "Received no data in response";
                default:
                    return "Cannot connect to destination host";
            }
        }

        private async Task<Outcome> ReadFileAsync(string path, CancellationToken token)
        {
            if (!File.Exists(path))
                return new Outcome { result = Result.ConnectionError, error = "Cannot connect to destination host" };
            byte[] body = null;
            if (method != kHttpVerbHEAD)
            {
                Interlocked.Exchange(ref m_ContentLength, new FileInfo(path).Length);
                body = await File.ReadAllBytesAsync(path, token);
                Interlocked.Exchange(ref m_BytesReceived, body.Length);
            }
            return new Outcome { result = Result.Success, code = 200, body = body };
        }

        private async Task<Outcome> SendHttpAsync(CancellationToken token)
        {
            string target = url ?? throw new UriFormatException();
            if (target.IndexOf("://", StringComparison.Ordinal) < 0)
                target = "http://" + target;
            using var message = new HttpRequestMessage(new HttpMethod(method), new Uri(target, UriKind.Absolute));
            if (uploadHandler != null)
                message.Content = new ByteArrayContent(uploadHandler.m_Data ?? new byte[0]);
            foreach (KeyValuePair<string, string> header in m_RequestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    continue;
                // Content headers (Content-Type ...) belong to the body; a request without one sends none.
                message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            using HttpResponseMessage response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token);
            var outcome = new Outcome
            {
                code = (long)response.StatusCode,
                headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            };
            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                outcome.headers[header.Key] = string.Join(", ", header.Value);
            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                outcome.headers[header.Key] = string.Join(", ", header.Value);

            if (method != kHttpVerbHEAD)
            {
                Interlocked.Exchange(ref m_ContentLength, response.Content.Headers.ContentLength ?? -1);
                using Stream stream = await response.Content.ReadAsStreamAsync(token);
                var body = new MemoryStream();
                byte[] buffer = new byte[81920];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    body.Write(buffer, 0, read);
                    Interlocked.Add(ref m_BytesReceived, read);
                }
                outcome.body = body.ToArray();
            }

            if (outcome.code >= 400)
            {
                outcome.result = Result.ProtocolError;
                outcome.error = string.Format("HTTP/{0}.{1} {2} {3}", response.Version.Major, response.Version.Minor, outcome.code, response.ReasonPhrase);
            }
            else
            {
                outcome.result = Result.Success;
            }
            return outcome;
        }

        // file://, File://... URLs, and absolute local paths (as Unity reads them on desktop), name a file on disk.
        private static string LocalPath(string target)
        {
            if (string.IsNullOrEmpty(target))
                return null;
            const string scheme = "file://";
            if (target.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                string path = target.Substring(scheme.Length);
                if (path.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase))
                    path = path.Substring("localhost".Length);
                if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                    path = path.Substring(1);
                if (!File.Exists(path) && path.IndexOf('%') >= 0)
                    path = Uri.UnescapeDataString(path);
                return path;
            }
            bool unixRooted = target[0] == '/' && (target.Length == 1 || target[1] != '/');
            bool driveRooted = target.Length > 2 && char.IsLetter(target[0]) && target[1] == ':' && (target[2] == '/' || target[2] == '\\');
            return unixRooted || driveRooted ? target : null;
        }
        #endregion
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }

    // Hidden, kept across scene loads: waits for each exchange on the engine's coroutines.
    internal sealed class WebRequestRunner : MonoBehaviour
    {
        private static WebRequestRunner s_Instance;

        internal static void Run(IEnumerator routine)
        {
            if (s_Instance == null)
            {
                var go = new GameObject("UnityWebRequestRunner");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<WebRequestRunner>();
            }
            s_Instance.StartCoroutine(routine);
        }
    }
}
