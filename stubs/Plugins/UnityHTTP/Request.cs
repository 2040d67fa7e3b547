// Stand-in for the UnityHTTP plug-in's HTTP.Request (not the plug-in): a real HTTP request through HttpClient,
// run in the background; its completion callback is called on the engine's main loop, as the plug-in does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
    public class Request
    {
        // Plain settings: LogAllRequests logs every finished request (VerboseLogging with its response text);
        // wwwGlobalFallback is the starting value of each request's wwwFallback (the transport is HttpClient either way).
        public static bool LogAllRequests;
        public static bool VerboseLogging;
        public static bool wwwGlobalFallback = true;

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public string method;
        public Uri uri;
        public byte[] bytes;
        public bool wwwFallback = wwwGlobalFallback;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        private volatile bool done;
        private bool sent;
        private Action<Request> completed;
        private byte[] responseBytes = new byte[0];
        private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Request(string method, string uri) : this(method, uri, null) {
        }

        public Request(string method, string uri, byte[] bytes) {
            this.method = method;
            this.uri = new Uri(uri);
            this.bytes = bytes;
        }

        public bool isDone { get { return done; } }
        // Set when the request could not be made or got no answer; an HTTP error status is an answer.
        public Exception exception { get; private set; }
        public int ResponseStatus { get; private set; }

        public void SetHeader(string name, string value) {
            headers[name] = value;
        }

        public string GetResponseHeader(string name) {
            string value;
            return responseHeaders.TryGetValue(name, out value) ? value : null;
        }

        public byte[] ResponseBytes() {
            return responseBytes;
        }

        public string ResponseText() {
            return Encoding.UTF8.GetString(responseBytes);
        }

        public void Send() {
            Send(null);
        }

        // Sends (again, when called after an earlier answer); the callback gets this request on the main loop.
        public void Send(Action<Request> callback) {
            completed = callback;
            done = false;
            sent = true;
            exception = null;
            ResponseStatus = 0;
            responseBytes = new byte[0];
            responseHeaders.Clear();
            ResponseCallbackDispatcher.Ensure();
            Task.Run(() => Fetch());
        }

        // For `yield return StartCoroutine(request.WaitForResponse())`: sends if not sent yet and waits for the answer.
        public IEnumerator WaitForResponse() {
            if (!sent) Send();
            while (!done) yield return null;
        }

        public string InfoString(bool verbose) {
            var text = new StringBuilder();
            text.Append(method).Append(' ').Append(uri).Append(" -> ");
            if (!done) text.Append("pending");
            else if (exception != null) text.Append("failed: ").Append(exception.Message);
            else text.Append(ResponseStatus).Append(", ").Append(responseBytes.Length).Append(" bytes");
            if (verbose && done && exception == null) text.Append('\n').Append(ResponseText());
            return text.ToString();
        }

        private async Task Fetch() {
            try {
                using (var message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri)) {
                    if (bytes != null) message.Content = new ByteArrayContent(bytes);
                    foreach (var header in headers) {
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null) {
                            message.Content.Headers.Remove(header.Key);
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    if (message.Content != null && message.Content.Headers.ContentType == null) {
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage response = await client.SendAsync(message).ConfigureAwait(false)) {
                        responseBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        foreach (var header in response.Headers) responseHeaders[header.Key] = string.Join(",", header.Value);
                        foreach (var header in response.Content.Headers) responseHeaders[header.Key] = string.Join(",", header.Value);
                        ResponseStatus = (int)response.StatusCode;
                    }
                }
            } catch (Exception e) {
                exception = e;
            }
            done = true;
            ResponseCallbackDispatcher.Finished(this);
        }

        internal void Complete() {
            if (LogAllRequests) UnityEngine.Debug.Log("HTTP " + InfoString(VerboseLogging));
            Action<Request> callback = completed;
            completed = null;
            if (callback != null) callback(this);
        }
    }

    // Hands finished requests back to the main loop, where their callbacks run.
    public class ResponseCallbackDispatcher : UnityEngine.MonoBehaviour
    {
        private static readonly ConcurrentQueue<Request> finished = new ConcurrentQueue<Request>();
        private static ResponseCallbackDispatcher instance;

        internal static void Ensure() {
            if (instance != null) return;
            var go = new UnityEngine.GameObject("HTTP Response Callback Dispatcher");
            instance = go.AddComponent<ResponseCallbackDispatcher>();
            DontDestroyOnLoad(go);
        }

        internal static void Finished(Request request) {
            finished.Enqueue(request);
        }

        void Update() {
            Request request;
            while (finished.TryDequeue(out request)) {
                try {
                    request.Complete();
                } catch (Exception e) {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
}
