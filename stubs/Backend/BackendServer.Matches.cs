// Backend stand-in: matchmaking (matchmaking/v1/request) and the match command relay (commands/v1/push, poll,
// sync). Matchmaking pairs two waiting players of the same game mode; a practice mode, or a fight mode when
// nobody else came within BotFallbackSeconds, gets a bot opponent. The stand-in plays neither the bot nor the
// referee: each match is listed (Matches) with the referee id and the token that lets a referee client push
// and poll. Commands are relayed by target: each target's list is a row of batches; a push adds to the open
// batch, a poll at offset k waits for batch k, closes it and returns its commands (the client then asks k+1).
// Sync keeps each member's last sync time (JS milliseconds) and answers them all, as strings, by member id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public partial class BackendServer
    {
        private readonly List<WaitingPlayer> _waitingPlayers = new List<WaitingPlayer>();
        private readonly Dictionary<string, BackendMatch> _matches = new Dictionary<string, BackendMatch>(StringComparer.Ordinal);
        private readonly Dictionary<string, BackendMatch> _matchesByRefereeToken = new Dictionary<string, BackendMatch>(StringComparer.Ordinal);
        private double _botFallbackSeconds = 10;
        private double _pollHoldSeconds = 100;

        // Seconds a fight-mode request waits for a second player before it gets a bot (negative: never).
        public double BotFallbackSeconds
        {
            get { return _botFallbackSeconds; }
            set { _botFallbackSeconds = value; }
        }

        // Seconds a poll is held when its batch has not come yet; then it is answered with an error and polled again.
        public double PollHoldSeconds
        {
            get { return _pollHoldSeconds; }
            set { _pollHoldSeconds = value; }
        }

        // The arena every match is played in (an EArena name).
        public string MatchArena { get; set; }

        public string BotName { get; set; }

        public List<BackendMatchInfo> Matches
        {
            get
            {
                lock (_lock)
                {
                    List<BackendMatchInfo> list = new List<BackendMatchInfo>();
                    foreach (BackendMatch match in _matches.Values)
                    {
                        list.Add(match.Info());
                    }
                    return list;
                }
            }
        }

        // Every command pushed to a match, in order, as JSON text.
        public List<string> PushedCommands(string storageKey)
        {
            lock (_lock)
            {
                BackendMatch match;
                if (!_matches.TryGetValue(storageKey, out match))
                {
                    return new List<string>();
                }
                return new List<string>(match.Pushed);
            }
        }

        // Creates a match without matchmaking (a friend duel uses it too).
        public BackendMatchInfo CreateMatch(string playerIdA, string playerIdB, bool opponentIsBot)
        {
            lock (_lock)
            {
                return NewMatch(playerIdA, playerIdB, opponentIsBot).Info();
            }
        }

        private BackendMatch NewMatch(string playerIdA, string playerIdB, bool opponentIsBot)
        {
            BackendMatch match = new BackendMatch();
            match.StorageKey = NewId();
            match.PlayerIdA = playerIdA;
            match.PlayerIdB = playerIdB;
            match.RefereeId = "referee-" + match.StorageKey.Substring(0, 12);
            match.RefereeToken = NewId();
            match.OpponentIsBot = opponentIsBot;
            _matches[match.StorageKey] = match;
            _matchesByRefereeToken[match.RefereeToken] = match;
            return match;
        }

        private static bool IsPracticeMode(string gameMode)
        {
            return gameMode == "BasicPractice" || gameMode == "RandomPractice" || gameMode == "DailyQuest" || gameMode == "Tutorial";
        }

        private BackendAnswer Matchmaking(BackendRequest request)
        {
            JToken body = request.Json;
            lock (_lock)
            {
                BackendProfile profile = ProfileFromToken(body);
                if (profile == null)
                {
                    return Error(ErrorCodes.INVALID_TOKEN, "Invalid token.");
                }
                WaitingPlayer me = new WaitingPlayer();
                me.Profile = profile;
                me.GameMode = Str(body, "gameMode");
                me.Username = Str(body, "username");
                me.DeckId = Str(body, "deckId");
                me.PlayerClass = Str(body, "playerClass");
                me.OpponentClass = Str(body, "opponentClass");
                if (string.IsNullOrEmpty(me.Username))
                {
                    me.Username = profile.Username;
                }
                // a request from the same player replaces the one waiting
                for (int i = _waitingPlayers.Count - 1; i >= 0; i--)
                {
                    if (_waitingPlayers[i].Profile == profile)
                    {
                        _waitingPlayers[i].Cancelled = true;
                        _waitingPlayers.RemoveAt(i);
                    }
                }
                Monitor.PulseAll(_lock);
                if (IsPracticeMode(me.GameMode))
                {
                    return MatchWithBot(me);
                }
                foreach (WaitingPlayer other in _waitingPlayers)
                {
                    if (other.GameMode == me.GameMode && other.Result == null && !other.Cancelled)
                    {
                        _waitingPlayers.Remove(other);
                        BackendMatch match = NewMatch(other.Profile.Id, me.Profile.Id, false);
                        other.Result = MatchmakingAnswer(match, other, me, false);
                        Monitor.PulseAll(_lock);
                        return MatchmakingAnswer(match, me, other, false);
                    }
                }
                _waitingPlayers.Add(me);
                DateTime until = _botFallbackSeconds < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(_botFallbackSeconds);
                while (me.Result == null && !me.Cancelled && _running)
                {
                    TimeSpan left = until == DateTime.MaxValue ? TimeSpan.FromSeconds(1) : until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        break;
                    }
                    Monitor.Wait(_lock, left < TimeSpan.FromSeconds(1) ? left : TimeSpan.FromSeconds(1));
                }
                _waitingPlayers.Remove(me);
                if (me.Result != null)
                {
                    return me.Result;
                }
                if (me.Cancelled || !_running)
                {
                    JObject cancelled = new JObject();
                    cancelled["ErrorCode"] = (int)ErrorCodes.MATCHMAKING_MATCH_NOT_FOUND;
                    cancelled["ErrorMessage"] = "The matchmaking request was replaced or cancelled.";
                    cancelled["Data"] = null;
                    return Success(cancelled);
                }
                return MatchWithBot(me);
            }
        }

        private BackendAnswer MatchWithBot(WaitingPlayer me)
        {
            BackendMatch match = NewMatch(me.Profile.Id, null, true);
            match.PlayerIdB = "bot-" + match.StorageKey.Substring(0, 12);
            WaitingPlayer bot = new WaitingPlayer();
            bot.Username = string.IsNullOrEmpty(BotName) ? "Bot" : BotName;
            bot.PlayerClass = !string.IsNullOrEmpty(me.OpponentClass) && me.OpponentClass != "None" && me.OpponentClass != "Any" ? me.OpponentClass : me.PlayerClass;
            bot.DeckId = Guid.Empty.ToString();
            return MatchmakingAnswer(match, me, bot, true);
        }

        private BackendAnswer MatchmakingAnswer(BackendMatch match, WaitingPlayer me, WaitingPlayer opponent, bool bot)
        {
            JObject tracking = new JObject();
            BackendProfile opponentProfile = opponent.Profile;
            tracking["OpponentElo"] = opponentProfile == null ? 1500 : Int(opponentProfile.Sec, "melo", 1500000) / 1000;
            tracking["OpponentRank"] = opponentProfile == null ? 15 : Int(opponentProfile.Sec, "rank", 15);
            tracking["OpponentPosition"] = opponentProfile == null ? 0 : Int(opponentProfile.Sec, "position", 0);
            tracking["OwnerWasVip"] = false;
            tracking["OpponentWasWip"] = false;
            tracking["OwnerPriorResult"] = "NeverPlayed";
            tracking["OpponentPriorResult"] = "NeverPlayed";

            JObject data = new JObject();
            data["PlayerIdA"] = match.PlayerIdA;
            data["PlayerIdB"] = match.PlayerIdB;
            data["RefereeId"] = match.RefereeId;
            data["OpponentName"] = opponent.Username;
            Guid deckId;
            data["OpponentDeckId"] = Guid.TryParse(opponent.DeckId, out deckId) ? deckId.ToString() : Guid.Empty.ToString();
            data["OpponentType"] = bot ? "bot" : "player";
            data["OpponentClassType"] = string.IsNullOrEmpty(opponent.PlayerClass) ? "None" : opponent.PlayerClass;
            data["Arena"] = string.IsNullOrEmpty(MatchArena) ? "Statue" : MatchArena;
            data["StorageKey"] = match.StorageKey;
            data["TrackingInfo"] = tracking;

            if (me.Profile != null)
            {
                match.Members[me.Profile.Id] = me.Username;
            }
            if (opponent.Profile != null)
            {
                match.Members[opponent.Profile.Id] = opponent.Username;
            }
            JObject answer = new JObject();
            answer["ErrorCode"] = 0;
            answer["ErrorMessage"] = null;
            answer["Data"] = data;
            return Success(answer);
        }

        // The member id that a token stands for in a match: the profile id, or the referee id.
        private string MemberId(BackendMatch match, string token)
        {
            if (token == null)
            {
                return null;
            }
            if (token == match.RefereeToken)
            {
                return match.RefereeId;
            }
            BackendProfile profile;
            if (_profilesByToken.TryGetValue(token, out profile))
            {
                return profile.Id;
            }
            return null;
        }

        private BackendAnswer Commands(BackendRequest request, string action)
        {
            JToken body = request.Json;
            lock (_lock)
            {
                string storageKey = Str(body, "storageKey");
                BackendMatch match;
                if (storageKey == null || !_matches.TryGetValue(storageKey, out match))
                {
                    return Error(ErrorCodes.SESSION_NOT_FOUND, "No match " + storageKey);
                }
                string member = MemberId(match, Str(body, "token"));
                if (member == null)
                {
                    return Error(ErrorCodes.INVALID_TOKEN, "Invalid token.");
                }
                match.LastSeen[member] = NowMilliseconds();
                switch (action)
                {
                    case "push":
                        return Push(match, body);
                    case "poll":
                        return Poll(match, member, body);
                    case "sync":
                        return Sync(match);
                    default:
                        return null;
                }
            }
        }

        private BackendAnswer Push(BackendMatch match, JToken body)
        {
            JToken command = body["commandData"];
            if (command == null || command.Type == JTokenType.Null)
            {
                return Error(ErrorCodes.MISSING_PARAM, "No command.");
            }
            match.Pushed.Add(command.ToString(Formatting.None));
            JArray targets = body["targetIds"] as JArray;
            if (targets != null)
            {
                foreach (JToken target in targets)
                {
                    string id = target.Type == JTokenType.String ? (string)target : null;
                    if (!string.IsNullOrEmpty(id))
                    {
                        match.Queue(id).Add(command.DeepClone());
                    }
                }
            }
            Monitor.PulseAll(_lock);
            return Success(new JObject());
        }

        // listIndex 1 is player A's list, 2 player B's, anything else the poller's own.
        private BackendAnswer Poll(BackendMatch match, string member, JToken body)
        {
            int listIndex = Int(body, "listIndex", -1);
            int offset = Int(body, "listOffset", 0);
            string target = listIndex == 1 ? match.PlayerIdA : (listIndex == 2 ? match.PlayerIdB : member);
            DateTime until = DateTime.UtcNow.AddSeconds(_pollHoldSeconds);
            while (_running)
            {
                CommandQueue queue = match.Queue(target);
                JArray batch = queue.Take(offset);
                if (batch != null)
                {
                    return Success(batch);
                }
                TimeSpan left = until - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    break;
                }
                Monitor.Wait(_lock, left < TimeSpan.FromSeconds(1) ? left : TimeSpan.FromSeconds(1));
            }
            return Error(ErrorCodes.SESSION_NOT_FOUND, "No command yet.");
        }

        private BackendAnswer Sync(BackendMatch match)
        {
            JObject activity = new JObject();
            foreach (KeyValuePair<string, long> seen in match.LastSeen)
            {
                activity[seen.Key] = seen.Value.ToString(CultureInfo.InvariantCulture);
            }
            return Success(activity);
        }
    }

    public class BackendMatchInfo
    {
        public string StorageKey;
        public string PlayerIdA;
        public string PlayerIdB;
        public string RefereeId;
        // The token a referee client uses for commands/v1/*.
        public string RefereeToken;
        public bool OpponentIsBot;
        public int PushedCount;
    }

    internal class WaitingPlayer
    {
        public BackendProfile Profile;
        public string GameMode;
        public string Username;
        public string DeckId;
        public string PlayerClass;
        public string OpponentClass;
        public BackendAnswer Result;
        public bool Cancelled;
    }

    internal class BackendMatch
    {
        public string StorageKey;
        public string PlayerIdA;
        public string PlayerIdB;
        public string RefereeId;
        public string RefereeToken;
        public bool OpponentIsBot;
        public readonly List<string> Pushed = new List<string>();
        public readonly Dictionary<string, CommandQueue> Queues = new Dictionary<string, CommandQueue>(StringComparer.Ordinal);
        public readonly Dictionary<string, long> LastSeen = new Dictionary<string, long>(StringComparer.Ordinal);
        public readonly Dictionary<string, string> Members = new Dictionary<string, string>(StringComparer.Ordinal);

        public CommandQueue Queue(string target)
        {
            string key = target == null ? string.Empty : target;
            CommandQueue queue;
            if (!Queues.TryGetValue(key, out queue))
            {
                queue = new CommandQueue();
                Queues[key] = queue;
            }
            return queue;
        }

        public BackendMatchInfo Info()
        {
            BackendMatchInfo info = new BackendMatchInfo();
            info.StorageKey = StorageKey;
            info.PlayerIdA = PlayerIdA;
            info.PlayerIdB = PlayerIdB;
            info.RefereeId = RefereeId;
            info.RefereeToken = RefereeToken;
            info.OpponentIsBot = OpponentIsBot;
            info.PushedCount = Pushed.Count;
            return info;
        }
    }

    // One target's row of batches: the last batch stays open to pushes until a poll takes it.
    internal class CommandQueue
    {
        private readonly List<JArray> _batches = new List<JArray>();
        private int _closed;

        public void Add(JToken command)
        {
            if (_batches.Count == _closed)
            {
                _batches.Add(new JArray());
            }
            _batches[_batches.Count - 1].Add(command);
        }

        // Batch `offset`, closed by this call; null while it has not come.
        public JArray Take(int offset)
        {
            if (offset < 0)
            {
                offset = 0;
            }
            if (offset < _closed)
            {
                return _batches[offset];
            }
            // a poller ahead of the row: the batches still open move up to its offset
            while (_closed < offset)
            {
                _batches.Insert(_closed, new JArray());
                _closed++;
            }
            if (_closed < _batches.Count && _batches[_closed].Count > 0)
            {
                _closed++;
                return _batches[offset];
            }
            return null;
        }
    }
}
