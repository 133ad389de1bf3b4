// Stands in for BestHTTP, the HTTP client the game's online services use: HTTPRequest, HTTPResponse,
// HTTPMethods, HTTPRequestStates, HTTPManager, HTTPProxy, OnRequestFinishedDelegate, and BestHTTP.JSON.Json
// (the notification settings file). A small working replacement over System.Net.Http.
// The game runs single-threaded in a frame loop: a request is sent on a worker, and its outcome (State,
// Response, Exception, the callback) is handed over on the game's thread only, when the request is next
// polled as a coroutine (HTTPRequest is an IEnumerator that ends when the answer is in) or when
// HTTPManager.OnUpdate() is called (every frame by the HTTPUpdateDelegator object, as in BestHTTP).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BestHTTP
{
    public enum HTTPMethods : byte
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch,
        Merge,
        Options
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPProxy
    {
        public HTTPProxy(Uri address)
            : this(address, null, false)
        {
        }

        public HTTPProxy(Uri address, object credentials, bool isTransparent)
        {
            Address = address;
            IsTransparent = isTransparent;
        }

        public Uri Address { get; set; }

        public bool IsTransparent { get; set; }
    }

    public class HTTPResponse
    {
        private string _dataAsText;

        public HTTPResponse(int statusCode, string message, byte[] data, Dictionary<string, List<string>> headers)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
            Headers = headers;
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public byte[] Data { get; private set; }

        public Dictionary<string, List<string>> Headers { get; private set; }

        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public string DataAsText
        {
            get
            {
                if (Data == null)
                {
                    return string.Empty;
                }
                if (_dataAsText == null)
                {
                    _dataAsText = Encoding.UTF8.GetString(Data);
                }
                return _dataAsText;
            }
        }
    }

    public class HTTPRequest : IEnumerator
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private CancellationTokenSource _cancel;
        private bool _completed;
        private bool _delivered;
        private HTTPRequestStates _pendingState;
        private HTTPResponse _pendingResponse;
        private Exception _pendingException;

        public HTTPRequest(Uri uri, HTTPMethods methodType)
            : this(uri, methodType, null)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
            : this(uri, methodType, HTTPManager.KeepAliveDefaultValue, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            Callback = callback;
            Timeout = HTTPManager.RequestTimeout;
            ConnectTimeout = HTTPManager.ConnectTimeout;
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; set; }

        public HTTPMethods MethodType { get; set; }

        public byte[] RawData { get; set; }

        public bool IsKeepAlive { get; set; }

        public bool DisableCache { get; set; }

        public bool DisableRetry { get; set; }

        public TimeSpan Timeout { get; set; }

        public TimeSpan ConnectTimeout { get; set; }

        public HTTPProxy Proxy { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        public HTTPRequestStates State { get; private set; }

        public HTTPResponse Response { get; private set; }

        public Exception Exception { get; private set; }

        public bool IsDone
        {
            get
            {
                return State == HTTPRequestStates.Finished || State == HTTPRequestStates.Error || State == HTTPRequestStates.Aborted || State == HTTPRequestStates.ConnectionTimedOut || State == HTTPRequestStates.TimedOut;
            }
        }

        public void AddHeader(string name, string value)
        {
            List<string> values;
            if (!_headers.TryGetValue(name, out values))
            {
                values = new List<string>();
                _headers[name] = values;
            }
            values.Add(value);
        }

        public HTTPRequest Send()
        {
            if (State == HTTPRequestStates.Processing || State == HTTPRequestStates.Queued)
            {
                return this;
            }
            lock (_lock)
            {
                _completed = false;
                _delivered = false;
                _pendingResponse = null;
                _pendingException = null;
            }
            State = HTTPRequestStates.Processing;
            Response = null;
            Exception = null;
            _cancel = new CancellationTokenSource();
            HTTPManager.Track(this);
            HttpRequestMessage message = BuildMessage();
            CancellationTokenSource cancel = _cancel;
            TimeSpan timeout = Timeout;
            Task.Run(delegate { return Run(message, cancel, timeout); });
            return this;
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Processing && State != HTTPRequestStates.Queued)
            {
                return;
            }
            lock (_lock)
            {
                if (!_completed)
                {
                    _completed = true;
                    _pendingState = HTTPRequestStates.Aborted;
                    _pendingResponse = null;
                    _pendingException = null;
                }
            }
            if (_cancel != null)
            {
                _cancel.Cancel();
            }
            Deliver();
        }

        private HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(ToHttpMethod(MethodType), Uri);
            if (RawData != null && MethodType != HTTPMethods.Get && MethodType != HTTPMethods.Head)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            bool hasContentType = false;
            foreach (KeyValuePair<string, List<string>> header in _headers)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    continue;
                }
                if (message.Content != null)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content.Headers.Remove("Content-Type");
                        hasContentType = true;
                    }
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            if (message.Content != null && !hasContentType)
            {
                message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/json");
            }
            if (!IsKeepAlive)
            {
                message.Headers.ConnectionClose = true;
            }
            if (DisableCache)
            {
                message.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
            }
            return message;
        }

        private static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head:
                    return HttpMethod.Head;
                case HTTPMethods.Post:
                    return HttpMethod.Post;
                case HTTPMethods.Put:
                    return HttpMethod.Put;
                case HTTPMethods.Delete:
                    return HttpMethod.Delete;
                case HTTPMethods.Patch:
                    return new HttpMethod("PATCH");
                case HTTPMethods.Merge:
                    return new HttpMethod("MERGE");
                case HTTPMethods.Options:
                    return HttpMethod.Options;
                default:
                    return HttpMethod.Get;
            }
        }

        private async Task Run(HttpRequestMessage message, CancellationTokenSource cancel, TimeSpan timeout)
        {
            HTTPRequestStates state;
            HTTPResponse response = null;
            Exception exception = null;
            bool timedOut = false;
            try
            {
                if (timeout > TimeSpan.Zero)
                {
                    cancel.CancelAfter(timeout);
                }
                HttpClient client = HTTPManager.GetClient(Proxy);
                using (HttpResponseMessage answer = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, cancel.Token).ConfigureAwait(false))
                {
                    byte[] data = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Headers)
                    {
                        headers[header.Key] = new List<string>(header.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Content.Headers)
                    {
                        headers[header.Key] = new List<string>(header.Value);
                    }
                    response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data, headers);
                }
                state = HTTPRequestStates.Finished;
            }
            catch (OperationCanceledException)
            {
                timedOut = true;
                state = HTTPRequestStates.TimedOut;
            }
            catch (Exception e)
            {
                state = HTTPRequestStates.Error;
                exception = Unwrap(e);
            }
            finally
            {
                message.Dispose();
            }
            lock (_lock)
            {
                if (_completed)
                {
                    return;
                }
                _completed = true;
                _pendingState = timedOut ? HTTPRequestStates.TimedOut : state;
                _pendingResponse = response;
                _pendingException = exception;
            }
        }

        private static Exception Unwrap(Exception e)
        {
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                if (inner is SocketException)
                {
                    return inner;
                }
            }
            return e;
        }

        // Hands the outcome over on the game's thread; true when this call delivered it.
        internal bool Deliver()
        {
            lock (_lock)
            {
                if (!_completed || _delivered)
                {
                    return false;
                }
                _delivered = true;
                State = _pendingState;
                Response = _pendingResponse;
                Exception = _pendingException;
            }
            HTTPManager.Untrack(this);
            OnRequestFinishedDelegate callback = Callback;
            if (callback != null)
            {
                callback(this, Response);
            }
            return true;
        }

        // IEnumerator: a coroutine that yields this request waits until the answer is in.
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            if (State != HTTPRequestStates.Processing && State != HTTPRequestStates.Queued)
            {
                return false;
            }
            Deliver();
            return !IsDone;
        }

        public void Reset()
        {
        }
    }

    // As in BestHTTP, a hidden object of the scene calls HTTPManager.OnUpdate() every frame.
    public class HTTPUpdateDelegator : UnityEngine.MonoBehaviour
    {
        private static HTTPUpdateDelegator _instance;

        public static void CheckInstance()
        {
            if (_instance == null)
            {
                var go = new UnityEngine.GameObject("HTTP Update Delegator");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        private void Update()
        {
            HTTPManager.OnUpdate();
        }
    }

    public static class HTTPManager
    {
        private static readonly object _lock = new object();
        private static readonly List<HTTPRequest> _active = new List<HTTPRequest>();
        private static readonly Dictionary<string, HttpClient> _clients = new Dictionary<string, HttpClient>();
        private static int _maxConnectionPerServer = 4;

        static HTTPManager()
        {
            KeepAliveDefaultValue = true;
            ConnectTimeout = TimeSpan.FromSeconds(20);
            RequestTimeout = TimeSpan.FromSeconds(60);
        }

        public static bool KeepAliveDefaultValue { get; set; }

        public static TimeSpan ConnectTimeout { get; set; }

        public static TimeSpan RequestTimeout { get; set; }

        public static HTTPProxy Proxy { get; set; }

        public static int MaxConnectionPerServer
        {
            get { return _maxConnectionPerServer; }
            set
            {
                lock (_lock)
                {
                    _maxConnectionPerServer = value > 0 ? value : 1;
                    foreach (HttpClient client in _clients.Values)
                    {
                        client.Dispose();
                    }
                    _clients.Clear();
                }
            }
        }

        // Requests sent and not yet handed over to the game.
        public static int ActiveRequestCount
        {
            get
            {
                lock (_lock)
                {
                    return _active.Count;
                }
            }
        }

        // Hands over the outcome of every finished request (and calls their callbacks) on the calling thread:
        // the game's frame loop calls it, and so does polling a request as a coroutine.
        public static void OnUpdate()
        {
            HTTPRequest[] requests;
            lock (_lock)
            {
                requests = _active.ToArray();
            }
            foreach (HTTPRequest request in requests)
            {
                request.Deliver();
            }
        }

        internal static void Track(HTTPRequest request)
        {
            lock (_lock)
            {
                if (!_active.Contains(request))
                {
                    _active.Add(request);
                }
            }
            HTTPUpdateDelegator.CheckInstance();
        }

        internal static void Untrack(HTTPRequest request)
        {
            lock (_lock)
            {
                _active.Remove(request);
            }
        }

        internal static HttpClient GetClient(HTTPProxy proxy)
        {
            if (proxy == null)
            {
                proxy = Proxy;
            }
            string key = proxy != null && proxy.Address != null ? proxy.Address.AbsoluteUri : string.Empty;
            lock (_lock)
            {
                HttpClient client;
                if (_clients.TryGetValue(key, out client))
                {
                    return client;
                }
                SocketsHttpHandler handler = new SocketsHttpHandler();
                handler.MaxConnectionsPerServer = _maxConnectionPerServer;
                handler.ConnectTimeout = ConnectTimeout > TimeSpan.Zero ? ConnectTimeout : TimeSpan.FromSeconds(20);
                handler.AutomaticDecompression = DecompressionMethods.None;
                handler.UseCookies = false;
                if (proxy != null && proxy.Address != null)
                {
                    handler.Proxy = new WebProxy(proxy.Address);
                    handler.UseProxy = true;
                }
                else
                {
                    handler.UseProxy = false;
                }
                client = new HttpClient(handler);
                client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                _clients[key] = client;
                return client;
            }
        }
    }
}

namespace BestHTTP.JSON
{
    // Plain JSON encode/decode: objects become Dictionary<string, object>, arrays List<object>,
    // numbers double, and back.
    public static class Json
    {
        public static object Decode(string json)
        {
            bool success = true;
            return Decode(json, ref success);
        }

        public static object Decode(string json, ref bool success)
        {
            success = true;
            if (string.IsNullOrEmpty(json))
            {
                success = false;
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (!reader.Read())
                    {
                        success = false;
                        return null;
                    }
                    return ReadValue(reader);
                }
            }
            catch (JsonException)
            {
                success = false;
                return null;
            }
        }

        public static string Encode(object json)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                WriteValue(writer, json);
            }
            return text.ToString();
        }

        private static object ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object>();
                        while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                        {
                            string key = (string)reader.Value;
                            reader.Read();
                            dict[key] = ReadValue(reader);
                        }
                        return dict;
                    }
                case JsonToken.StartArray:
                    {
                        List<object> list = new List<object>();
                        while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                        {
                            list.Add(ReadValue(reader));
                        }
                        return list;
                    }
                case JsonToken.Integer:
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                default:
                    return null;
            }
        }

        private static void WriteValue(JsonTextWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            IDictionary dict = value as IDictionary;
            if (dict != null)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(writer, entry.Value);
                }
                writer.WriteEndObject();
                return;
            }
            if (value is string)
            {
                writer.WriteValue((string)value);
                return;
            }
            if (value is bool)
            {
                writer.WriteValue((bool)value);
                return;
            }
            IEnumerable list = value as IEnumerable;
            if (list != null)
            {
                writer.WriteStartArray();
                foreach (object item in list)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndArray();
                return;
            }
            if (value is char || value is Enum)
            {
                writer.WriteValue(value.ToString());
                return;
            }
            writer.WriteValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }
    }
}

