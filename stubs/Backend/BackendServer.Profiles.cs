// Backend stand-in: Ubisoft-services sessions (a sign-in stand-in), the profile documents and their calls
// (profiles/v1/*), the profile tasks (tasks/v1/request) and purchase validation (always refused).
// A profile document is {"pub": {...}, "sec": {...}} as NodeProfile reads it; it is sent unsigned (the
// signature value "unknown"), no key is made. Tasks store what they carry (decks, the trade they name) and
// compute none of the game's rules; the start adds a handler per task type whose effect needs the game's classes
// (SetTaskHandler, see stubs/Backend.Tasks).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public partial class BackendServer
    {
        // The value NodeProfile reads as "not signed".
        public const string UnsignedSignature = "unknown";

        // The game's GlobalConstants.MaxNicknameLength.
        private const int MaxUsernameLength = 15;

        // The file of the profile folder that tells that the legal opt-ins were accepted.
        private const string PoliciesFileName = "legal-optins-accepted";

        private readonly Dictionary<string, string> _accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, UbiSession> _ubiSessionsByTicket = new Dictionary<string, UbiSession>(StringComparer.Ordinal);
        private readonly Dictionary<string, BackendProfile> _profiles = new Dictionary<string, BackendProfile>(StringComparer.Ordinal);
        private readonly Dictionary<string, BackendProfile> _profilesByToken = new Dictionary<string, BackendProfile>(StringComparer.Ordinal);
        private readonly Dictionary<string, BackendTaskHandler> _taskHandlers = new Dictionary<string, BackendTaskHandler>(StringComparer.Ordinal);
        private readonly List<BackendReceivedTask> _receivedTasks = new List<BackendReceivedTask>();
        private readonly Random _random = new Random();
        private string _policiesKey = "legal-optins-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private bool _policiesAccepted;
        private int _currentSeason = 1;

        // The season the stand-in is in; a profile of an older season is asked to reset (PROFILE_SEASON_UPDATE_REQUIRED).
        public int CurrentSeason
        {
            get { return _currentSeason; }
            set { _currentSeason = value; }
        }

        public DateTime SeasonEnd { get; set; }

        // When true (default), profiles/v1/check compares the client's data hash with DataHash.
        public bool CheckDataHash { get; set; }

        // Folder where each profile is kept as <id>.json, and the acceptance of the legal opt-ins (optional; read by a
        // new server at its first profile request).
        public string ProfileFolder { get; set; }

        // Whether the EULA/policies were accepted (an anonymous session needs it).
        public bool PoliciesAccepted
        {
            get { lock (_lock) { return _policiesAccepted; } }
            set { lock (_lock) { AcceptPolicies(value); } }
        }

        public string PoliciesKey
        {
            get { return _policiesKey; }
        }

        // === Read-outs and set-up for the start and the tests ===

        // Tells the sign-in stand-in about an account; once one is known, only known accounts sign in.
        public void AddAccount(string email, string password)
        {
            lock (_lock)
            {
                _accounts[email] = password;
            }
        }

        public List<string> ProfileIds
        {
            get
            {
                lock (_lock)
                {
                    return new List<string>(_profiles.Keys);
                }
            }
        }

        // The stored document {"pub":..,"sec":..} of a profile (by id, Ubisoft user id or username), as JSON text.
        public string GetProfileDocument(string idOrUserOrName)
        {
            lock (_lock)
            {
                BackendProfile profile = FindProfile(idOrUserOrName);
                return profile == null ? null : profile.Document().ToString(Formatting.None);
            }
        }

        public BackendProfileInfo GetProfileInfo(string idOrUserOrName)
        {
            lock (_lock)
            {
                BackendProfile profile = FindProfile(idOrUserOrName);
                return profile == null ? null : profile.Info();
            }
        }

        // Replaces the stored secured data of a profile (JSON object text), e.g. to give a test player currency.
        public void SetSecuredData(string idOrUserOrName, string secJson)
        {
            lock (_lock)
            {
                BackendProfile profile = FindProfile(idOrUserOrName);
                if (profile != null)
                {
                    profile.Sec = JObject.Parse(secJson);
                    Touch(profile);
                }
            }
        }

        // The tasks received, in order: profile id, task type (full name) and the task as JSON text.
        public List<BackendReceivedTask> ReceivedTasks
        {
            get
            {
                lock (_lock)
                {
                    return new List<BackendReceivedTask>(_receivedTasks);
                }
            }
        }

        // A handler for a task type (its full or short class name); it may change context.Sec/Pub and returns the
        // task's output data (with "$type" when the client reads a class), or throws BackendTaskException.
        public void SetTaskHandler(string taskType, BackendTaskHandler handler)
        {
            lock (_lock)
            {
                _taskHandlers[taskType] = handler;
            }
        }

        // === Ubisoft services sessions ===

        private BackendAnswer UbiError(int httpCode, int errorCode, string message)
        {
            JObject error = new JObject();
            error["errorCode"] = errorCode;
            error["errorContext"] = "Profiles Client Facade";
            error["httpCode"] = httpCode;
            error["message"] = message;
            error["moreInfo"] = string.Empty;
            return BackendAnswer.Json(httpCode, error);
        }

        private BackendAnswer UbiSessions(BackendRequest request)
        {
            if (request.Method == "DELETE")
            {
                lock (_lock)
                {
                    UbiSession session = SessionFromAuthorization(request.Header("Authorization"));
                    if (session != null)
                    {
                        _ubiSessionsByTicket.Remove(session.Ticket);
                    }
                }
                return BackendAnswer.Raw(200, "application/json", "{}");
            }
            if (request.Method == "PUT")
            {
                lock (_lock)
                {
                    UbiSession session = SessionFromAuthorization(request.Header("Authorization"));
                    if (session == null)
                    {
                        session = DeviceSignInSession(request.Header("Authorization"));
                    }
                    if (session == null)
                    {
                        return UbiError(401, 1100, "Ticket is invalid or expired.");
                    }
                    _ubiSessionsByTicket.Remove(session.Ticket);
                    session.Ticket = NewTicket();
                    session.Expiration = DateTime.UtcNow.AddHours(3);
                    _ubiSessionsByTicket[session.Ticket] = session;
                    return BackendAnswer.Json(200, session.ToJson());
                }
            }
            if (request.Method != "POST")
            {
                return UbiError(405, 1, "Method not allowed.");
            }
            string authorization = request.Header("Authorization");
            lock (_lock)
            {
                UbiSession session;
                if (authorization != null && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    string pair;
                    try
                    {
                        pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                    }
                    catch (FormatException)
                    {
                        return UbiError(400, 2, "Malformed authorization.");
                    }
                    int colon = pair.IndexOf(':');
                    string email = colon < 0 ? pair : pair.Substring(0, colon);
                    string password = colon < 0 ? string.Empty : pair.Substring(colon + 1);
                    if (string.IsNullOrEmpty(email))
                    {
                        return UbiError(401, 1, "Invalid credentials.");
                    }
                    if (_accounts.Count > 0)
                    {
                        string known;
                        if (!_accounts.TryGetValue(email, out known) || known != password)
                        {
                            return UbiError(401, 1, "Invalid credentials.");
                        }
                    }
                    session = NewSession(email, false);
                }
                else
                {
                    string key = request.Header("Vallara-LegalOptinsKey");
                    if (key == null)
                    {
                        key = Str(request.Json, "legalOptinsKey");
                    }
                    if (!_policiesAccepted && key != _policiesKey)
                    {
                        return UbiError(403, 1016, "The legal opt-ins must be accepted first.");
                    }
                    session = NewSession("anonymous-" + NewId(), true);
                }
                _ubiSessionsByTicket[session.Ticket] = session;
                return BackendAnswer.Json(200, session.ToJson());
            }
        }

        private UbiSession NewSession(string email, bool anonymous)
        {
            UbiSession session = new UbiSession();
            session.Email = email;
            session.UserId = StableGuid("user:" + email.ToLowerInvariant());
            session.ProfileId = StableGuid("profile:" + email.ToLowerInvariant());
            int at = email.IndexOf('@');
            session.NameOnPlatform = anonymous ? "Guest" : (at > 0 ? email.Substring(0, at) : email);
            session.Anonymous = anonymous;
            session.Ticket = NewTicket();
            session.SessionId = Guid.NewGuid().ToString();
            session.Expiration = DateTime.UtcNow.AddHours(3);
            return session;
        }

        // The sessions the mobile SDK stand-ins open in the game's process (stubs/MSDK.cs, stubs/Playground.cs):
        // a Playground sign-in gives "playground-ticket-<its account id>", a silent login the device's anonymous
        // "silent-ticket-<device id>" for the anonymous account "device-<device id>" (which needs the legal opt-ins
        // accepted). Null for any other ticket.
        private UbiSession MobileSession(string uplayId, string ticket)
        {
            if (uplayId == null || ticket == null)
            {
                return null;
            }
            UbiSession session = new UbiSession();
            session.UserId = uplayId;
            session.Ticket = ticket;
            session.SessionId = Guid.NewGuid().ToString();
            session.Expiration = DateTime.UtcNow.AddHours(3);
            if (ticket == "playground-ticket-" + uplayId)
            {
                session.ProfileId = uplayId;
                session.Email = uplayId;
                session.NameOnPlatform = uplayId;
                return session;
            }
            if (uplayId.StartsWith("device-", StringComparison.Ordinal) && ticket == "silent-ticket-" + uplayId.Substring("device-".Length))
            {
                session.Anonymous = true;
                session.ProfileId = new Guid(uplayId.Substring("device-".Length)).ToString();
                session.Email = uplayId;
                session.NameOnPlatform = "Guest";
                return session;
            }
            return null;
        }

        // The session of a Playground sign-in's ticket ("vallara_v1 t=playground-ticket-<account id>") or of a silent
        // login's ("vallara_v1 t=silent-ticket-<device id>"), null for another.
        private UbiSession DeviceSignInSession(string authorization)
        {
            int index = authorization == null ? -1 : authorization.IndexOf("t=", StringComparison.Ordinal);
            string ticket = index < 0 ? string.Empty : authorization.Substring(index + 2).Trim();
            if (ticket.StartsWith("silent-ticket-", StringComparison.Ordinal))
            {
                return MobileSession("device-" + ticket.Substring("silent-ticket-".Length), ticket);
            }
            return ticket.StartsWith("playground-ticket-", StringComparison.Ordinal) ? MobileSession(ticket.Substring("playground-ticket-".Length), ticket) : null;
        }

        private UbiSession SessionFromAuthorization(string authorization)
        {
            if (authorization == null)
            {
                return null;
            }
            int index = authorization.IndexOf("t=", StringComparison.Ordinal);
            if (index < 0)
            {
                return null;
            }
            UbiSession session;
            return _ubiSessionsByTicket.TryGetValue(authorization.Substring(index + 2).Trim(), out session) ? session : null;
        }

        private static string NewTicket()
        {
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        }

        private static string StableGuid(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).ToString();
            }
        }

        // === Profiles ===

        private BackendProfile FindProfile(string idOrUserOrName)
        {
            if (idOrUserOrName == null)
            {
                return null;
            }
            BackendProfile profile;
            if (_profiles.TryGetValue(idOrUserOrName, out profile))
            {
                return profile;
            }
            foreach (BackendProfile candidate in _profiles.Values)
            {
                if (candidate.UplayId == idOrUserOrName || string.Equals(candidate.Username, idOrUserOrName, StringComparison.OrdinalIgnoreCase) || candidate.Gamertag == idOrUserOrName || candidate.Email == idOrUserOrName)
                {
                    return candidate;
                }
            }
            return null;
        }

        private BackendProfile ProfileFromToken(JToken body)
        {
            string token = Str(body, "token");
            BackendProfile profile;
            if (token != null && _profilesByToken.TryGetValue(token, out profile))
            {
                return profile;
            }
            return null;
        }

        private void Touch(BackendProfile profile)
        {
            profile.Revision++;
            if (!string.IsNullOrEmpty(ProfileFolder))
            {
                try
                {
                    Directory.CreateDirectory(ProfileFolder);
                    File.WriteAllText(Path.Combine(ProfileFolder, profile.Id + ".json"), profile.Save().ToString(Formatting.Indented));
                }
                catch (IOException)
                {
                }
            }
        }

        private void LoadProfileFolder()
        {
            if (string.IsNullOrEmpty(ProfileFolder) || !Directory.Exists(ProfileFolder))
            {
                return;
            }
            _policiesAccepted = _policiesAccepted || File.Exists(Path.Combine(ProfileFolder, PoliciesFileName));
            foreach (string file in Directory.GetFiles(ProfileFolder, "*.json"))
            {
                try
                {
                    BackendProfile profile = BackendProfile.Restore(JObject.Parse(File.ReadAllText(file)));
                    if (profile != null && !_profiles.ContainsKey(profile.Id))
                    {
                        _profiles[profile.Id] = profile;
                    }
                }
                catch (JsonException)
                {
                }
            }
        }

        // The acceptance, kept in the profile folder; an anonymous login that waits for it goes on.
        private void AcceptPolicies(bool accepted)
        {
            _policiesAccepted = accepted;
            Monitor.PulseAll(_lock);
            if (string.IsNullOrEmpty(ProfileFolder))
            {
                return;
            }
            Directory.CreateDirectory(ProfileFolder);
            if (accepted)
            {
                File.WriteAllText(Path.Combine(ProfileFolder, PoliciesFileName), string.Empty);
            }
            else
            {
                File.Delete(Path.Combine(ProfileFolder, PoliciesFileName));
            }
        }

        // The client sends the acceptance and the anonymous login in the same frame, so that the acceptance may come
        // second: the login waits a little for it.
        private bool AwaitPolicies()
        {
            DateTime until = DateTime.UtcNow.AddSeconds(2);
            while (!_policiesAccepted && _running && DateTime.UtcNow < until)
            {
                Monitor.Wait(_lock, 100);
            }
            return _policiesAccepted;
        }

        private string NewUsername(string nameOnPlatform)
        {
            StringBuilder name = new StringBuilder();
            if (nameOnPlatform != null)
            {
                foreach (char c in nameOnPlatform)
                {
                    if (char.IsLetterOrDigit(c) || c == '_')
                    {
                        name.Append(c);
                    }
                    if (name.Length == MaxUsernameLength)
                    {
                        break;
                    }
                }
            }
            if (name.Length < 3)
            {
                name.Clear();
                name.Append("Player");
            }
            return name.ToString();
        }

        private BackendAnswer Profiles(BackendRequest request, string action)
        {
            JToken body = request.Json;
            lock (_lock)
            {
                if (_profiles.Count == 0)
                {
                    LoadProfileFolder();
                }
                if (action == "login")
                {
                    return ProfileLogin(body);
                }
                if (action == "count")
                {
                    JObject count = new JObject();
                    count["playerCount"] = _profilesByToken.Count;
                    count["matchmakingQueueLength"] = _waitingPlayers.Count;
                    return Success(count);
                }
                BackendProfile profile = ProfileFromToken(body);
                if (profile == null)
                {
                    return Error(ErrorCodes.INVALID_TOKEN, "Invalid token.");
                }
                switch (action)
                {
                    case "load":
                        return ProfileLoad(profile);
                    case "check":
                        return ProfileCheck(profile, body);
                    case "logout":
                        _profilesByToken.Remove(profile.Token);
                        profile.Token = null;
                        profile.Status = "Offline";
                        NotifyFriendsOfStatus(profile);
                        return Success(new JObject());
                    case "changeUsername":
                        return ChangeUsername(profile, body);
                    case "writePublicData":
                        {
                            string property = Str(body, "property");
                            if (string.IsNullOrEmpty(property))
                            {
                                return Error(ErrorCodes.MISSING_PARAM, "Missing property.");
                            }
                            JToken value = body["value"];
                            profile.Pub[property] = value == null ? JValue.CreateNull() : value.DeepClone();
                            Touch(profile);
                            return Success(new JObject());
                        }
                    case "removePublicData":
                        {
                            string property = Str(body, "property");
                            if (property != null)
                            {
                                profile.Pub.Remove(property);
                                Touch(profile);
                            }
                            return Success(new JObject());
                        }
                    case "migrate":
                        return Migrate(profile, body);
                    case "updateStatus":
                        {
                            string status = Str(body, "status");
                            profile.Status = string.IsNullOrEmpty(status) ? "Online" : status;
                            NotifyFriendsOfStatus(profile);
                            return Success(new JObject());
                        }
                    default:
                        return null;
                }
            }
        }

        private BackendAnswer ProfileLogin(JToken body)
        {
            string uplayId = Str(body, "uplayId");
            string ticket = Str(body, "vallaraTicket");
            UbiSession session;
            if (ticket == null || !_ubiSessionsByTicket.TryGetValue(ticket, out session))
            {
                session = MobileSession(uplayId, ticket);
                if (session != null && session.Anonymous && !AwaitPolicies())
                {
                    return Error(ErrorCodes.NOT_AUTHORIZED, "The legal opt-ins must be accepted before an anonymous login.");
                }
            }
            if (session == null)
            {
                return Error(ErrorCodes.INVALID_UBITICKET, "The Ubisoft services ticket is invalid.");
            }
            if (uplayId == null || uplayId != session.UserId)
            {
                return Error(ErrorCodes.INVALID_UPLAYID, "The user id does not match the ticket.");
            }
            BackendProfile profile = null;
            foreach (BackendProfile candidate in _profiles.Values)
            {
                if (candidate.UplayId == uplayId)
                {
                    profile = candidate;
                    break;
                }
            }
            if (profile == null)
            {
                profile = new BackendProfile();
                profile.Id = NewId();
                profile.UplayId = uplayId;
                profile.Email = session.Email;
                profile.Username = NewUsername(session.NameOnPlatform);
                profile.Usercode = _random.Next(1, 10000);
                profile.Season = _currentSeason;
                profile.SignupTime = NowMilliseconds();
                _profiles[profile.Id] = profile;
            }
            if (profile.Token != null)
            {
                _profilesByToken.Remove(profile.Token);
            }
            profile.Token = NewId();
            profile.TimeZone = Int(body, "timeZone", 0);
            profile.Status = "Online";
            profile.LoginTime = NowMilliseconds();
            _profilesByToken[profile.Token] = profile;
            Touch(profile);
            JObject answer = new JObject();
            answer["id"] = profile.Id;
            answer["token"] = profile.Token;
            answer["initialized"] = profile.Initialized;
            return Success(answer);
        }

        private BackendAnswer ProfileLoad(BackendProfile profile)
        {
            if (profile.Season != _currentSeason && profile.Initialized)
            {
                return Error(ErrorCodes.PROFILE_SEASON_UPDATE_REQUIRED, "The profile must be reset for the new season.");
            }
            JObject answer = new JObject();
            answer["data"] = profile.Document();
            answer["signature"] = UnsignedSignature;
            answer["revision"] = profile.Revision < 1 ? 1 : profile.Revision;
            answer["season"] = profile.Season;
            answer["lockId"] = profile.Id + "-" + profile.Revision.ToString(CultureInfo.InvariantCulture);
            answer["timeZone"] = profile.TimeZone;
            answer["signupTime"] = profile.SignupTime;
            answer["playSpan"] = profile.PlaySpan + (NowMilliseconds() - profile.LoginTime);
            answer["username"] = profile.Username;
            answer["usercode"] = profile.Usercode.ToString(CultureInfo.InvariantCulture);
            return Success(answer);
        }

        private BackendAnswer ProfileCheck(BackendProfile profile, JToken body)
        {
            string dataHash = Str(body, "dataHash");
            if (CheckDataHash && !string.IsNullOrEmpty(dataHash) && DataFiles().Count > 0 && dataHash != DataHash)
            {
                return Error(ErrorCodes.DATA_VERSION_MISMATCH, "The game data changed.");
            }
            string gameVersion = Str(body, "gameVersion");
            if (!string.IsNullOrEmpty(RequiredVersion) && !string.IsNullOrEmpty(gameVersion) && gameVersion != RequiredVersion)
            {
                JObject errorData = new JObject();
                errorData["serverVersion"] = RequiredVersion;
                return Error(ErrorCodes.GAME_VERSION_MISMATCH, "The game version changed.", errorData);
            }
            return Success(new JObject());
        }

        private BackendAnswer ChangeUsername(BackendProfile profile, JToken body)
        {
            string encoded = Str(body, "username");
            string username;
            try
            {
                username = encoded == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
            }
            catch (FormatException)
            {
                username = encoded;
            }
            if (string.IsNullOrEmpty(username) || username.Length < 3)
            {
                return Error(ErrorCodes.USERNAME_TOO_SHORT, "The username is too short.");
            }
            if (username.Length > MaxUsernameLength)
            {
                return Error(ErrorCodes.USERNAME_TOO_LONG, "The username is too long.");
            }
            profile.Username = username;
            Touch(profile);
            JObject answer = new JObject();
            answer["username"] = profile.Username;
            answer["usercode"] = profile.Usercode.ToString(CultureInfo.InvariantCulture);
            return Success(answer);
        }

        private BackendAnswer Migrate(BackendProfile profile, JToken body)
        {
            string uplayId = Str(body, "uplayId");
            string ticket = Str(body, "vallaraTicket");
            UbiSession session;
            if (ticket == null || !_ubiSessionsByTicket.TryGetValue(ticket, out session) || session.UserId != uplayId)
            {
                return Error(ErrorCodes.INVALID_UBITICKET, "The Ubisoft services ticket is invalid.");
            }
            if (profile.UplayId == uplayId)
            {
                return Error(ErrorCodes.MIGRATION_SAME_PROFILE, "Same profile.");
            }
            BackendProfile other = null;
            foreach (BackendProfile candidate in _profiles.Values)
            {
                if (candidate.UplayId == uplayId)
                {
                    other = candidate;
                }
            }
            if (other != null && !Bool(body, "force"))
            {
                return Error(ErrorCodes.MIGRATION_CONFIRMATION_REQUIRED, "Another profile uses this account.");
            }
            if (other != null)
            {
                other.UplayId = null;
            }
            profile.UplayId = uplayId;
            profile.Email = session.Email;
            Touch(profile);
            return Success(new JObject());
        }

        // === Tasks ===

        private BackendAnswer TaskRequest(BackendRequest request)
        {
            JToken body = request.Json;
            lock (_lock)
            {
                BackendProfile profile = ProfileFromToken(body);
                if (profile == null)
                {
                    return Error(ErrorCodes.INVALID_TOKEN, "Invalid token.");
                }
                JObject task = body["data"] as JObject;
                if (task == null)
                {
                    return Error(ErrorCodes.BAD_JSON_TASK, "No task.");
                }
                string taskType = Str(task, "$type");
                if (taskType == null)
                {
                    taskType = "ProfileTask";
                }
                string shortType = taskType.Substring(taskType.LastIndexOf('.') + 1);
                string key = Str(task, "_key");
                if (string.IsNullOrEmpty(key))
                {
                    key = NewId();
                }
                _receivedTasks.Add(new BackendReceivedTask(profile.Id, taskType, task.ToString(Formatting.None)));

                BackendTaskContext context = new BackendTaskContext(profile.Id, taskType, task, profile.Sec, profile.Pub);
                JObject output = new JObject();
                try
                {
                    BackendTaskHandler handler;
                    if (!_taskHandlers.TryGetValue(taskType, out handler) && !_taskHandlers.TryGetValue(shortType, out handler))
                    {
                        handler = null;
                    }
                    JToken data = handler != null ? handler(context) : DefaultTask(profile, shortType, context);
                    if (shortType == "ResetSeasonProfileTask")
                    {
                        profile.Season = _currentSeason;
                    }
                    output["data"] = data == null ? JValue.CreateNull() : data;
                    output["errorCode"] = 0;
                    output["errorMessage"] = null;
                    Touch(profile);
                }
                catch (BackendTaskException e)
                {
                    output["data"] = JValue.CreateNull();
                    output["errorCode"] = e.Code;
                    output["errorMessage"] = e.Message;
                }
                JObject answer = new JObject();
                answer["key"] = key;
                answer["output"] = output;
                return Success(answer);
            }
        }

        // What the stand-in does itself with a task: keep what the task carries.
        private JToken DefaultTask(BackendProfile profile, string shortType, BackendTaskContext context)
        {
            JObject task = context.Task;
            switch (shortType)
            {
                case "InitializeProfileTask":
                    profile.Initialized = true;
                    return null;
                case "CreateDeckProfileTask":
                case "ModifyDeckProfileTask":
                    {
                        JObject deck = (task["_deck"] as JObject) ?? (task["Deck"] as JObject);
                        if (deck == null)
                        {
                            throw new BackendTaskException(ErrorCodes.INVALID_DECK_CONTENT, "The task carries no deck.");
                        }
                        JArray decks = Decks(profile);
                        string id = Str(deck, "_id");
                        int index = DeckIndex(decks, id);
                        if (shortType == "ModifyDeckProfileTask" && index < 0)
                        {
                            throw new BackendTaskException(ErrorCodes.INVALID_DECK_ID, "Unknown deck " + id);
                        }
                        if (index >= 0)
                        {
                            decks[index] = deck.DeepClone();
                        }
                        else
                        {
                            decks.Add(deck.DeepClone());
                        }
                        return null;
                    }
                case "DeleteDeckProfileTask":
                    {
                        string id = Str(task, "_deckId");
                        if (id == null)
                        {
                            id = Str(task, "DeckId");
                        }
                        JArray decks = Decks(profile);
                        int index = DeckIndex(decks, id);
                        if (index < 0)
                        {
                            throw new BackendTaskException(ErrorCodes.INVALID_DECK_ID, "Unknown deck " + id);
                        }
                        decks.RemoveAt(index);
                        return null;
                    }
                case "ExecuteSecondaryTradeProfileTask":
                    ApplySecondaryTrade(profile, task);
                    return null;
                case "InitializePrimaryTradeProfileTask":
                    {
                        // a purchase number for the store to buy under; nothing is given before a paid purchase is validated
                        JObject output = new JObject();
                        output["$type"] = "Assets.Scripts.PrimaryTradeInitOutput";
                        output["PurchaseNumber"] = NewId();
                        return output;
                    }
                case "ExecutePrimaryTradeProfileTask":
                    throw new BackendTaskException(ErrorCodes.UNABLE_TO_VALIDATE_PURCHASE, "Nothing is paid: the purchase is refused.");
                default:
                    return null;
            }
        }

        private static JArray Decks(BackendProfile profile)
        {
            JArray decks = profile.Sec["decks"] as JArray;
            if (decks == null)
            {
                decks = new JArray();
                profile.Sec["decks"] = decks;
            }
            return decks;
        }

        private static int DeckIndex(JArray decks, string id)
        {
            if (id == null)
            {
                return -1;
            }
            for (int i = 0; i < decks.Count; i++)
            {
                string deckId = Str(decks[i], "_id");
                if (deckId != null && string.Equals(deckId, id, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        // The trade the task names: its "for" items are taken, its "get" items given, count times.
        // Known item ids: 2982 currency (sec.currency), 2980 booster (sec.boosterCount).
        private void ApplySecondaryTrade(BackendProfile profile, JObject task)
        {
            JObject trade = (task["_o"] as JObject) ?? (task["O"] as JObject);
            if (trade == null)
            {
                throw new BackendTaskException(ErrorCodes.UNKNOWN_TRADE, "The task names no trade.");
            }
            int count = Int(task, "_count", 1);
            if (count < 1)
            {
                count = 1;
            }
            JToken source = trade["source"];
            JToken result = trade["result"];
            Dictionary<string, int> costs = TradeItems(source, count);
            Dictionary<string, int> gains = TradeItems(result, count);
            foreach (KeyValuePair<string, int> cost in costs)
            {
                string field = ItemField(cost.Key);
                if (field == null)
                {
                    throw new BackendTaskException(ErrorCodes.UNKNOWN_TRADE_SOURCE_ITEM, "Unknown item " + cost.Key);
                }
                if (Int(profile.Sec, field, 0) < cost.Value)
                {
                    throw new BackendTaskException(ErrorCodes.INSUFFICIENT_TRADE_SOURCE_ITEM, "Not enough " + field);
                }
            }
            foreach (KeyValuePair<string, int> gain in gains)
            {
                if (ItemField(gain.Key) == null)
                {
                    throw new BackendTaskException(ErrorCodes.UNKNOWN_TRADE_RESULT_ITEM, "Unknown item " + gain.Key);
                }
            }
            foreach (KeyValuePair<string, int> cost in costs)
            {
                string field = ItemField(cost.Key);
                profile.Sec[field] = Int(profile.Sec, field, 0) - cost.Value;
            }
            foreach (KeyValuePair<string, int> gain in gains)
            {
                string field = ItemField(gain.Key);
                profile.Sec[field] = Int(profile.Sec, field, 0) + gain.Value;
            }
        }

        private static Dictionary<string, int> TradeItems(JToken pack, int count)
        {
            Dictionary<string, int> items = new Dictionary<string, int>(StringComparer.Ordinal);
            JArray list = pack == null || pack.Type != JTokenType.Object ? null : pack["items"] as JArray;
            if (list != null)
            {
                foreach (JToken item in list)
                {
                    string id = Str(item, "item_id");
                    int amount = Int(item, "amount", 0) * count;
                    if (id != null)
                    {
                        int existing;
                        items.TryGetValue(id, out existing);
                        items[id] = existing + amount;
                    }
                }
            }
            return items;
        }

        private static string ItemField(string itemId)
        {
            switch (itemId)
            {
                case "2982":
                    return "currency";
                case "2980":
                    return "boosterCount";
                default:
                    return null;
            }
        }

        private BackendAnswer ValidatePurchase(BackendRequest request)
        {
            return Error(ErrorCodes.UNABLE_TO_VALIDATE_PURCHASE, "Nothing is paid: the purchase cannot be validated.");
        }
    }

    public delegate JToken BackendTaskHandler(BackendTaskContext context);

    public class BackendTaskContext
    {
        public BackendTaskContext(string profileId, string taskType, JObject task, JObject sec, JObject pub)
        {
            ProfileId = profileId;
            TaskType = taskType;
            Task = task;
            Sec = sec;
            Pub = pub;
        }

        public string ProfileId { get; private set; }

        public string TaskType { get; private set; }

        public JObject Task { get; private set; }

        public JObject Sec { get; private set; }

        public JObject Pub { get; private set; }
    }

    public class BackendTaskException : Exception
    {
        public BackendTaskException(long code, string message)
            : base(message)
        {
            Code = code;
        }

        public long Code { get; private set; }
    }

    public class BackendReceivedTask
    {
        public BackendReceivedTask(string profileId, string taskType, string json)
        {
            ProfileId = profileId;
            TaskType = taskType;
            Json = json;
        }

        public string ProfileId { get; private set; }

        public string TaskType { get; private set; }

        public string Json { get; private set; }
    }

    public class BackendProfileInfo
    {
        public string Id;
        public string UplayId;
        public string Email;
        public string Username;
        public int Usercode;
        public bool Initialized;
        public bool LoggedIn;
        public string Status;
        public int Revision;
        public int Season;
        public List<string> Friends;
    }

    internal class UbiSession
    {
        public string Email;
        public string UserId;
        public string ProfileId;
        public string NameOnPlatform;
        public bool Anonymous;
        public string Ticket;
        public string SessionId;
        public DateTime Expiration;

        public JObject ToJson()
        {
            JObject json = new JObject();
            json["platformType"] = Anonymous ? "deviceId" : "uplay";
            json["ticket"] = Ticket;
            json["token"] = Ticket;
            json["profileId"] = ProfileId;
            json["userId"] = UserId;
            json["username"] = NameOnPlatform;
            json["nameOnPlatform"] = NameOnPlatform;
            json["environment"] = "Prod";
            json["expiration"] = Expiration.ToString("o", CultureInfo.InvariantCulture);
            json["serverTime"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            json["sessionId"] = SessionId;
            json["spaceId"] = "UBISERVICES_SPACE_ID";
            json["clientIp"] = "127.0.0.1";
            json["hasAcceptedLegalOptins"] = true;
            return json;
        }
    }

    internal class BackendProfile
    {
        public string Id;
        public string UplayId;
        public string Email;
        public string Token;
        public bool Initialized;
        public string Username;
        public int Usercode;
        public JObject Pub = new JObject();
        public JObject Sec = new JObject();
        public int Revision;
        public int Season;
        public int TimeZone;
        public long SignupTime;
        public long PlaySpan;
        public long LoginTime;
        public string Status = "Offline";
        public List<string> Friends = new List<string>();
        public string FacebookId;

        public string Gamertag
        {
            get { return Username + "#" + Usercode.ToString(CultureInfo.InvariantCulture); }
        }

        public JObject Document()
        {
            JObject document = new JObject();
            document["pub"] = Pub.DeepClone();
            document["sec"] = Sec.DeepClone();
            return document;
        }

        public BackendProfileInfo Info()
        {
            BackendProfileInfo info = new BackendProfileInfo();
            info.Id = Id;
            info.UplayId = UplayId;
            info.Email = Email;
            info.Username = Username;
            info.Usercode = Usercode;
            info.Initialized = Initialized;
            info.LoggedIn = Token != null;
            info.Status = Status;
            info.Revision = Revision;
            info.Season = Season;
            info.Friends = new List<string>(Friends);
            return info;
        }

        public JObject Save()
        {
            JObject json = new JObject();
            json["id"] = Id;
            json["uplayId"] = UplayId;
            json["email"] = Email;
            json["initialized"] = Initialized;
            json["username"] = Username;
            json["usercode"] = Usercode;
            json["pub"] = Pub;
            json["sec"] = Sec;
            json["revision"] = Revision;
            json["season"] = Season;
            json["timeZone"] = TimeZone;
            json["signupTime"] = SignupTime;
            json["playSpan"] = PlaySpan;
            json["friends"] = new JArray(Friends.ToArray());
            json["facebookId"] = FacebookId;
            return json;
        }

        public static BackendProfile Restore(JObject json)
        {
            BackendProfile profile = new BackendProfile();
            profile.Id = BackendServer.Str(json, "id");
            if (profile.Id == null)
            {
                return null;
            }
            profile.UplayId = BackendServer.Str(json, "uplayId");
            profile.Email = BackendServer.Str(json, "email");
            profile.Initialized = BackendServer.Bool(json, "initialized");
            profile.Username = BackendServer.Str(json, "username");
            profile.Usercode = BackendServer.Int(json, "usercode", 1);
            profile.Pub = (json["pub"] as JObject) ?? new JObject();
            profile.Sec = (json["sec"] as JObject) ?? new JObject();
            profile.Revision = BackendServer.Int(json, "revision", 1);
            profile.Season = BackendServer.Int(json, "season", 1);
            profile.TimeZone = BackendServer.Int(json, "timeZone", 0);
            profile.SignupTime = json["signupTime"] == null ? 0 : (long)json["signupTime"];
            profile.PlaySpan = json["playSpan"] == null ? 0 : (long)json["playSpan"];
            JArray friends = json["friends"] as JArray;
            if (friends != null)
            {
                foreach (JToken friend in friends)
                {
                    profile.Friends.Add((string)friend);
                }
            }
            profile.FacebookId = BackendServer.Str(json, "facebookId");
            return profile;
        }
    }

    // The error codes (NOSEC values) the stand-in answers with.
    public static class ErrorCodes
    {
        public const long UNKNOWN_TRADE = 16785426;
        public const long UNKNOWN_TRADE_SOURCE_ITEM = 16785428;
        public const long INSUFFICIENT_TRADE_SOURCE_ITEM = 16785429;
        public const long UNKNOWN_TRADE_RESULT_ITEM = 16785430;
        public const long INVALID_DECK_CONTENT = 16785409;
        public const long INVALID_DECK_ID = 16785410;
        public const long UNABLE_TO_VALIDATE_PURCHASE = 16785489;
        public const long MISSING_PARAM = 33554433;
        public const long INVALID_PARAM = 33554436;
        public const long NOT_AUTHORIZED = 33554437;
        public const long BAD_JSON_TASK = 33554454;
        public const long INVALID_TOKEN = 33554481;
        public const long INVALID_UPLAYID = 33554497;
        public const long INVALID_UBITICKET = 33554498;
        public const long INVALID_PROFILEID = 33554499;
        public const long MIGRATION_CONFIRMATION_REQUIRED = 33554503;
        public const long MIGRATION_SAME_PROFILE = 33554504;
        public const long SESSION_NOT_FOUND = 33554533;
        public const long INVALID_REGION = 33554561;
        public const long UNKNOWN_VERSION = 33554562;
        public const long GAME_VERSION_MISMATCH = 33554566;
        public const long DATA_VERSION_MISMATCH = 33554567;
        public const long PROFILE_SEASON_UPDATE_REQUIRED = 33554626;
        public const long FRIEND_REQUEST_ALREADY_MADE = 33554641;
        public const long UNKOWN_FRIEND_REQUEST = 33554645;
        public const long CANNOT_BE_FRIEND_WITH_YOURSELF = 33554646;
        public const long ALREADY_FRIEND = 33554648;
        public const long INVALID_FACEBOOK_ID = 33554649;
        public const long FACEBOOK_ID_ALREADY_TAKEN = 33554650;
        public const long USERNAME_NOT_FOUND = 33554675;
        public const long USERNAME_TOO_SHORT = 33554689;
        public const long USERNAME_TOO_LONG = 33554690;
        public const long PLAYER_IS_BUSY = 33554705;
        public const long UNKOWN_DUEL = 33554709;
        public const long CANNOT_DUEL_YOURSELF = 33554710;
        public const long BAD_PLAYER = 33554714;
        public const long MATCHMAKING_MATCH_NOT_FOUND = 67108865;
    }
}
