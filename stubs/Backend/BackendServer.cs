// Stands in for the game's backend (the "front-end" service and the services beside it: server directory,
// Ubisoft services, CDN/public storage, beta manager, houston store, news). It is not the real backend and
// computes none of the game's rules: an HTTP listener on http://127.0.0.1:<port>/ that answers the paths the
// client calls with the shapes the client parses, serves the data files and asset bundles, keeps each profile
// document and what the client writes to it, relays match commands and keeps what is sent to it.
// This file: construction, start/stop, routing and the answer helpers. The families of paths are in the
// other files of this folder (partial class BackendServer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public partial class BackendServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly int _port;
        private readonly string _dataFolder;
        private readonly string _bundleFolder;
        private HttpListener _listener;
        private Thread _acceptThread;
        private volatile bool _running;
        private readonly List<string> _requestLog = new List<string>();

        public BackendServer(int port, string dataFolder, string bundleFolder)
        {
            _port = port;
            _dataFolder = dataFolder;
            _bundleFolder = bundleFolder;
            Environment = "DEV";
            FarmName = "local";
            InitServices();
        }

        public int Port
        {
            get { return _port; }
        }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + _port.ToString(CultureInfo.InvariantCulture) + "/"; }
        }

        public string DataFolder
        {
            get { return _dataFolder; }
        }

        public string BundleFolder
        {
            get { return _bundleFolder; }
        }

        public bool IsRunning
        {
            get { return _running; }
        }

        // The environment and farm name the metadata answer gives (BuildInfo.ENVIRONMENT is its upper case).
        public string Environment { get; set; }

        public string FarmName { get; set; }

        // "METHOD /path" of every request received, in order.
        public List<string> RequestLog
        {
            get
            {
                lock (_requestLog)
                {
                    return new List<string>(_requestLog);
                }
            }
        }

        public void Start()
        {
            if (_running)
            {
                return;
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _running = true;
            _acceptThread = new Thread(AcceptLoop);
            _acceptThread.IsBackground = true;
            _acceptThread.Name = "BackendServer:" + _port;
            _acceptThread.Start();
        }

        public void Stop()
        {
            if (!_running)
            {
                return;
            }
            _running = false;
            lock (_lock)
            {
                Monitor.PulseAll(_lock);
            }
            try
            {
                _listener.Stop();
                _listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            if (_acceptThread != null)
            {
                _acceptThread.Join(2000);
                _acceptThread = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void AcceptLoop()
        {
            while (_running)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                // a thread per request: polls and matchmaking are held open
                HttpListenerContext current = context;
                Thread worker = new Thread(delegate () { Handle(current); });
                worker.IsBackground = true;
                worker.Start();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            BackendRequest request = null;
            try
            {
                request = new BackendRequest(context);
                lock (_requestLog)
                {
                    _requestLog.Add(request.Method + " /" + request.Path);
                }
                BackendAnswer answer = Route(request);
                if (answer == null)
                {
                    answer = BackendAnswer.Raw(404, "application/json", "{\"message\":\"Not found: " + request.Path + "\"}");
                }
                answer.Write(context.Response);
            }
            catch (Exception e)
            {
                try
                {
                    BackendAnswer.Raw(500, "text/plain", "Backend stand-in failure: " + e.Message).Write(context.Response);
                }
                catch (Exception)
                {
                }
            }
        }

        private BackendAnswer Route(BackendRequest request)
        {
            string path = request.Path;
            string[] parts = path.Split('/');

            // Server directory, connection check, data and bundles (BackendServer.Data.cs)
            if (path == "infos/v1/metadata")
            {
                return Metadata(request);
            }
            if (path == "infos/v1/check")
            {
                return Success(new JObject());
            }
            if (path == "data/v1/check")
            {
                return DataCheck(request);
            }
            if (path.StartsWith("data/v1/download/", StringComparison.Ordinal))
            {
                return DataDownload(path.Substring("data/v1/download/".Length));
            }
            if (path == "data/v1/bundle-check")
            {
                return BundleCheck(request);
            }
            if (path.StartsWith("assetbundles/", StringComparison.Ordinal))
            {
                return BundleDownload(parts);
            }

            // Ubisoft services (BackendServer.Profiles.cs and BackendServer.Services.cs)
            if (path == "v2/profiles/sessions")
            {
                return UbiSessions(request);
            }
            if (parts.Length == 4 && parts[0] == "v2" && parts[1] == "profiles" && parts[3] == "events")
            {
                return UbiEvents(request, parts[2]);
            }
            if (parts.Length == 4 && parts[0] == "v2" && parts[1] == "users" && parts[3] == "profiles")
            {
                return UbiLinkProfile(request, parts[2]);
            }
            if (parts.Length == 4 && parts[0] == "v1" && parts[1] == "applications" && parts[3] == "configuration")
            {
                return UbiConfiguration(parts[2]);
            }
            if (parts.Length >= 3 && parts[0] == "v1" && parts[1] == "policies")
            {
                return Policies(request, parts);
            }

            // Profiles and tasks (BackendServer.Profiles.cs)
            if (path.StartsWith("profiles/v1/", StringComparison.Ordinal))
            {
                return Profiles(request, path.Substring("profiles/v1/".Length));
            }
            if (path == "tasks/v1/request")
            {
                return TaskRequest(request);
            }
            if (path == "purchases/v1/validate")
            {
                return ValidatePurchase(request);
            }

            // Matchmaking and match commands (BackendServer.Matches.cs)
            if (path == "matchmaking/v1/request")
            {
                return Matchmaking(request);
            }
            if (path.StartsWith("commands/v1/", StringComparison.Ordinal))
            {
                return Commands(request, path.Substring("commands/v1/".Length));
            }

            // Social, notifications, leaderboard (BackendServer.Social.cs)
            if (path.StartsWith("friends/v1/", StringComparison.Ordinal))
            {
                return Friends(request, path.Substring("friends/v1/".Length));
            }
            if (path.StartsWith("duels/v1/", StringComparison.Ordinal))
            {
                return Duels(request, path.Substring("duels/v1/".Length));
            }
            if (path == "notifications/v1/get")
            {
                return NotificationsGet(request);
            }
            if (path == "leaderboards/v1/get")
            {
                return LeaderboardGet(request);
            }

            // Store, config, season, news, beta manager (BackendServer.Services.cs)
            if (path == "store/v2" || path == "store/v2/")
            {
                return StoreAnswer(request);
            }
            if (path == "gamecfg/v1/get")
            {
                return Success(GameConfig);
            }
            if (path == "seasons/v1/get")
            {
                return SeasonGet();
            }
            if (path == "v1/spaces/news")
            {
                return InGameNewsAnswer(request);
            }
            if (parts.Length >= 1 && parts[0] == "api" && path.IndexOf("/players/", StringComparison.Ordinal) >= 0)
            {
                return BetaManager();
            }
            return PublicFile(path);
        }

        // === Answers ===

        // NodeOnlineService envelope: {"status":"success","data":...}
        internal static BackendAnswer Success(JToken data)
        {
            JObject envelope = new JObject();
            envelope["status"] = "success";
            envelope["data"] = data == null ? JValue.CreateNull() : data;
            return BackendAnswer.Json(200, envelope);
        }

        // NodeOnlineService error envelope: {"status":"error","data":{"errcode":..,"errmsg":..,"errdata":..}}
        internal static BackendAnswer Error(long code, string message)
        {
            return Error(code, message, null);
        }

        internal static BackendAnswer Error(long code, string message, JObject errorData)
        {
            JObject data = new JObject();
            data["errcode"] = code;
            data["errmsg"] = message;
            data["errdata"] = errorData == null ? new JObject() : errorData;
            JObject envelope = new JObject();
            envelope["status"] = "error";
            envelope["data"] = data;
            return BackendAnswer.Json(200, envelope);
        }

        internal static long NowMilliseconds()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        internal static string Str(JToken token, string key)
        {
            if (token == null || token.Type != JTokenType.Object)
            {
                return null;
            }
            JToken value = token[key];
            if (value == null || value.Type == JTokenType.Null)
            {
                return null;
            }
            return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
        }

        internal static int Int(JToken token, string key, int fallback)
        {
            if (token == null || token.Type != JTokenType.Object)
            {
                return fallback;
            }
            JToken value = token[key];
            if (value == null)
            {
                return fallback;
            }
            if (value.Type == JTokenType.Integer || value.Type == JTokenType.Float)
            {
                return (int)(double)value;
            }
            int parsed;
            if (value.Type == JTokenType.String && int.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
            {
                return parsed;
            }
            return fallback;
        }

        internal static bool Bool(JToken token, string key)
        {
            if (token == null || token.Type != JTokenType.Object)
            {
                return false;
            }
            JToken value = token[key];
            if (value == null)
            {
                return false;
            }
            if (value.Type == JTokenType.Boolean)
            {
                return (bool)value;
            }
            return string.Equals(value.ToString(), "true", StringComparison.OrdinalIgnoreCase);
        }

        internal static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }

    // One request as the routes read it.
    public class BackendRequest
    {
        private JToken _json;
        private bool _jsonRead;

        public BackendRequest(HttpListenerContext context)
        {
            Method = context.Request.HttpMethod;
            string path = context.Request.Url.AbsolutePath;
            while (path.IndexOf("//", StringComparison.Ordinal) >= 0)
            {
                path = path.Replace("//", "/");
            }
            Path = Uri.UnescapeDataString(path.Trim('/'));
            Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in context.Request.QueryString.AllKeys)
            {
                if (key != null)
                {
                    Query[key] = context.Request.QueryString[key];
                }
            }
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in context.Request.Headers.AllKeys)
            {
                if (key != null)
                {
                    Headers[key] = context.Request.Headers[key];
                }
            }
            using (MemoryStream body = new MemoryStream())
            {
                if (context.Request.HasEntityBody)
                {
                    context.Request.InputStream.CopyTo(body);
                }
                Body = Encoding.UTF8.GetString(body.ToArray());
            }
        }

        public string Method { get; private set; }

        public string Path { get; private set; }

        public Dictionary<string, string> Query { get; private set; }

        public Dictionary<string, string> Headers { get; private set; }

        public string Body { get; private set; }

        // The body as JSON (an empty object when there is none or it is not JSON).
        public JToken Json
        {
            get
            {
                if (!_jsonRead)
                {
                    _jsonRead = true;
                    try
                    {
                        _json = string.IsNullOrEmpty(Body) ? new JObject() : JToken.Parse(Body);
                    }
                    catch (JsonException)
                    {
                        _json = new JObject();
                    }
                }
                return _json;
            }
        }

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }
    }

    public class BackendAnswer
    {
        private int _status;
        private string _contentType;
        private byte[] _body;

        public static BackendAnswer Json(int status, JToken json)
        {
            return Raw(status, "application/json", json.ToString(Formatting.None));
        }

        public static BackendAnswer Raw(int status, string contentType, string text)
        {
            return Bytes(status, contentType, Encoding.UTF8.GetBytes(text == null ? string.Empty : text));
        }

        public static BackendAnswer Bytes(int status, string contentType, byte[] body)
        {
            BackendAnswer answer = new BackendAnswer();
            answer._status = status;
            answer._contentType = contentType;
            answer._body = body;
            return answer;
        }

        public void Write(HttpListenerResponse response)
        {
            response.StatusCode = _status;
            response.ContentType = _contentType;
            response.ContentLength64 = _body.Length;
            response.OutputStream.Write(_body, 0, _body.Length);
            response.OutputStream.Close();
        }
    }
}
