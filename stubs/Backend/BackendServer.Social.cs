// Backend stand-in: friends (friends/v1/*), duels (duels/v1/*), notifications (notifications/v1/get) and the
// leaderboard (leaderboards/v1/get). Friend lists, invitations and duels are kept per user; every change
// queues the notifications the client polls (friendUpdate, duelUpdate, duelReady, statusUpdate).
// The leaderboard lists the profiles kept, by their stored rank (lower first) and stars (more first).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public partial class BackendServer
    {
        private readonly List<FriendRequest> _friendRequests = new List<FriendRequest>();
        private readonly Dictionary<string, List<JObject>> _pendingNotifications = new Dictionary<string, List<JObject>>(StringComparer.Ordinal);
        private readonly List<BackendSentNotification> _sentNotifications = new List<BackendSentNotification>();
        private readonly Dictionary<string, Duel> _duels = new Dictionary<string, Duel>(StringComparer.Ordinal);

        // Every notification queued for a user, in order (profile id, JSON text).
        public List<BackendSentNotification> SentNotifications
        {
            get
            {
                lock (_lock)
                {
                    return new List<BackendSentNotification>(_sentNotifications);
                }
            }
        }

        // Queues a notification for a user (e.g. a simpleMessage) as JSON object text.
        public void Notify(string profileId, string notificationJson)
        {
            lock (_lock)
            {
                QueueNotification(profileId, JObject.Parse(notificationJson));
            }
        }

        private void QueueNotification(string profileId, JObject notification)
        {
            if (profileId == null)
            {
                return;
            }
            List<JObject> pending;
            if (!_pendingNotifications.TryGetValue(profileId, out pending))
            {
                pending = new List<JObject>();
                _pendingNotifications[profileId] = pending;
            }
            pending.Add(notification);
            _sentNotifications.Add(new BackendSentNotification(profileId, notification.ToString(Formatting.None)));
        }

        private BackendAnswer NotificationsGet(BackendRequest request)
        {
            lock (_lock)
            {
                BackendProfile profile = ProfileFromToken(request.Json);
                if (profile == null)
                {
                    return Error(ErrorCodes.INVALID_TOKEN, "Invalid token.");
                }
                JArray list = new JArray();
                List<JObject> pending;
                if (_pendingNotifications.TryGetValue(profile.Id, out pending))
                {
                    foreach (JObject notification in pending)
                    {
                        list.Add(notification);
                    }
                    pending.Clear();
                }
                JObject answer = new JObject();
                answer["notifications"] = list;
                return Success(answer);
            }
        }

        private void NotifyFriendsOfStatus(BackendProfile profile)
        {
            foreach (string friendId in profile.Friends)
            {
                JObject notification = new JObject();
                notification["type"] = "statusUpdate";
                notification["username"] = profile.Gamertag;
                notification["status"] = profile.Status;
                QueueNotification(friendId, notification);
            }
        }

        // === Friends ===

        private JObject FriendJson(BackendProfile friend, string source)
        {
            JObject json = new JObject();
            json["id"] = friend.Id;
            json["username"] = friend.Gamertag;
            json["rank"] = Int(friend.Sec, "rank", 15).ToString(CultureInfo.InvariantCulture);
            json["position"] = Int(friend.Sec, "position", 0).ToString(CultureInfo.InvariantCulture);
            json["status"] = friend.Token == null ? "Offline" : friend.Status;
            json["source"] = source;
            return json;
        }

        private JObject FriendUpdate(BackendProfile from, string action)
        {
            JObject notification = new JObject();
            notification["type"] = "friendUpdate";
            notification["username"] = from.Gamertag;
            notification["action"] = action;
            return notification;
        }

        private BackendAnswer Friends(BackendRequest request, string action)
        {
            JToken body = request.Json;
            lock (_lock)
            {
                if (action.StartsWith("list/", StringComparison.Ordinal))
                {
                    BackendProfile owner = FindProfile(action.Substring("list/".Length));
                    if (owner == null)
                    {
                        return Error(ErrorCodes.INVALID_PROFILEID, "Unknown profile.");
                    }
                    return Success(FriendList(owner));
                }
                BackendProfile profile = ProfileFromToken(body);
                if (profile == null)
                {
                    return Error(ErrorCodes.INVALID_TOKEN, "Invalid token.");
                }
                switch (action)
                {
                    case "request":
                        return FriendRequestSend(profile, Str(body, "receiver"));
                    case "cancel":
                    case "decline":
                    case "accept":
                        return FriendRequestAnswer(profile, Str(body, "requestId"), action);
                    case "remove":
                        {
                            BackendProfile removed = FindProfile(Str(body, "removed"));
                            if (removed == null || !profile.Friends.Contains(removed.Id))
                            {
                                return Error(ErrorCodes.BAD_PLAYER, "Not a friend.");
                            }
                            profile.Friends.Remove(removed.Id);
                            removed.Friends.Remove(profile.Id);
                            QueueNotification(removed.Id, FriendUpdate(profile, "remove"));
                            return Success(new JObject());
                        }
                    case "associate-facebook":
                        {
                            string facebookId = Str(body, "facebookId");
                            if (string.IsNullOrEmpty(facebookId))
                            {
                                return Error(ErrorCodes.INVALID_FACEBOOK_ID, "No Facebook id.");
                            }
                            foreach (BackendProfile other in _profiles.Values)
                            {
                                if (other != profile && other.FacebookId == facebookId)
                                {
                                    return Error(ErrorCodes.FACEBOOK_ID_ALREADY_TAKEN, "The Facebook id is taken.");
                                }
                            }
                            profile.FacebookId = facebookId;
                            return Success(new JObject());
                        }
                    case "deassociate-facebook":
                        profile.FacebookId = null;
                        return Success(new JObject());
                    case "import-facebook-friends":
                        {
                            JObject results = new JObject();
                            JArray ids = body["facebookIds"] as JArray;
                            if (ids != null)
                            {
                                foreach (JToken id in ids)
                                {
                                    string facebookId = (string)id;
                                    BackendProfile other = null;
                                    foreach (BackendProfile candidate in _profiles.Values)
                                    {
                                        if (candidate.FacebookId == facebookId)
                                        {
                                            other = candidate;
                                        }
                                    }
                                    if (other == null)
                                    {
                                        results[facebookId] = "Unknown Facebook id.";
                                    }
                                    else if (other == profile || profile.Friends.Contains(other.Id))
                                    {
                                        results[facebookId] = "Already a friend.";
                                    }
                                    else
                                    {
                                        profile.Friends.Add(other.Id);
                                        other.Friends.Add(profile.Id);
                                        QueueNotification(other.Id, FriendUpdate(profile, "accept"));
                                        results[facebookId] = "OK";
                                    }
                                }
                            }
                            JObject answer = new JObject();
                            answer["results"] = results;
                            return Success(answer);
                        }
                    default:
                        return null;
                }
            }
        }

        private JObject FriendList(BackendProfile owner)
        {
            JArray friends = new JArray();
            foreach (string friendId in owner.Friends)
            {
                BackendProfile friend;
                if (_profiles.TryGetValue(friendId, out friend))
                {
                    friends.Add(FriendJson(friend, friend.FacebookId != null && owner.FacebookId != null ? "Facebook" : "InGame"));
                }
            }
            JArray pending = new JArray();
            foreach (FriendRequest request in _friendRequests)
            {
                if (request.EmitterId != owner.Id && request.ReceiverId != owner.Id)
                {
                    continue;
                }
                bool isEmitter = request.EmitterId == owner.Id;
                BackendProfile other;
                if (!_profiles.TryGetValue(isEmitter ? request.ReceiverId : request.EmitterId, out other))
                {
                    continue;
                }
                JObject invite = new JObject();
                invite["id"] = request.Id;
                invite["isEmitter"] = isEmitter;
                invite["friend"] = FriendJson(other, "InGame");
                pending.Add(invite);
            }
            JObject list = new JObject();
            list["friends"] = friends;
            list["pendingRequests"] = pending;
            return list;
        }

        private BackendAnswer FriendRequestSend(BackendProfile profile, string receiverName)
        {
            BackendProfile receiver = FindProfile(receiverName);
            if (receiver == null)
            {
                return Error(ErrorCodes.USERNAME_NOT_FOUND, "Unknown player " + receiverName);
            }
            if (receiver == profile)
            {
                return Error(ErrorCodes.CANNOT_BE_FRIEND_WITH_YOURSELF, "Cannot be friend with yourself.");
            }
            if (profile.Friends.Contains(receiver.Id))
            {
                return Error(ErrorCodes.ALREADY_FRIEND, "Already friends.");
            }
            foreach (FriendRequest existing in _friendRequests)
            {
                if ((existing.EmitterId == profile.Id && existing.ReceiverId == receiver.Id) || (existing.EmitterId == receiver.Id && existing.ReceiverId == profile.Id))
                {
                    return Error(ErrorCodes.FRIEND_REQUEST_ALREADY_MADE, "A request is already made.");
                }
            }
            FriendRequest request = new FriendRequest();
            request.Id = NewId();
            request.EmitterId = profile.Id;
            request.ReceiverId = receiver.Id;
            _friendRequests.Add(request);
            QueueNotification(receiver.Id, FriendUpdate(profile, "request"));
            return Success(new JObject());
        }

        private BackendAnswer FriendRequestAnswer(BackendProfile profile, string requestId, string action)
        {
            FriendRequest request = null;
            foreach (FriendRequest candidate in _friendRequests)
            {
                if (candidate.Id == requestId)
                {
                    request = candidate;
                }
            }
            if (request == null)
            {
                return Error(ErrorCodes.UNKOWN_FRIEND_REQUEST, "Unknown friend request.");
            }
            bool emitter = request.EmitterId == profile.Id;
            bool receiver = request.ReceiverId == profile.Id;
            if ((action == "cancel" && !emitter) || (action != "cancel" && !receiver))
            {
                return Error(ErrorCodes.NOT_AUTHORIZED, "Not yours to " + action + ".");
            }
            _friendRequests.Remove(request);
            string otherId = emitter ? request.ReceiverId : request.EmitterId;
            if (action == "accept")
            {
                BackendProfile other;
                if (_profiles.TryGetValue(otherId, out other))
                {
                    if (!profile.Friends.Contains(other.Id))
                    {
                        profile.Friends.Add(other.Id);
                    }
                    if (!other.Friends.Contains(profile.Id))
                    {
                        other.Friends.Add(profile.Id);
                    }
                }
            }
            QueueNotification(otherId, FriendUpdate(profile, action));
            return Success(new JObject());
        }

        // === Duels ===

        private JObject DuelJson(Duel duel)
        {
            JObject json = new JObject();
            json["storageKey"] = duel.StorageKey;
            json["emitterId"] = duel.EmitterId;
            json["emitterName"] = duel.EmitterName;
            json["emitterClass"] = duel.EmitterClass;
            json["emitterReady"] = duel.EmitterReady;
            json["emitterDeckId"] = duel.EmitterDeckId;
            json["receiverId"] = duel.ReceiverId;
            json["receiverName"] = duel.ReceiverName;
            json["receiverClass"] = duel.ReceiverClass;
            json["receiverReady"] = duel.ReceiverReady;
            json["receiverDeckId"] = duel.ReceiverDeckId;
            json["refereeId"] = duel.RefereeId;
            json["challengeAccepted"] = duel.Accepted;
            json["opponentReady"] = false;
            return json;
        }

        private JObject DuelUpdate(string username, string action, Duel duel)
        {
            JObject notification = new JObject();
            notification["type"] = "duelUpdate";
            notification["username"] = username;
            notification["action"] = action;
            notification["info"] = DuelJson(duel);
            return notification;
        }

        private BackendAnswer Duels(BackendRequest request, string action)
        {
            JToken body = request.Json;
            lock (_lock)
            {
                BackendProfile profile = ProfileFromToken(body);
                if (profile == null)
                {
                    return Error(ErrorCodes.INVALID_TOKEN, "Invalid token.");
                }
                if (action == "invite")
                {
                    BackendProfile receiver = FindProfile(Str(body, "receiverId"));
                    if (receiver == null)
                    {
                        return Error(ErrorCodes.BAD_PLAYER, "Unknown player.");
                    }
                    if (receiver == profile)
                    {
                        return Error(ErrorCodes.CANNOT_DUEL_YOURSELF, "Cannot duel yourself.");
                    }
                    foreach (Duel existing in _duels.Values)
                    {
                        if (existing.ReceiverId == receiver.Id || existing.EmitterId == receiver.Id)
                        {
                            return Error(ErrorCodes.PLAYER_IS_BUSY, "The player is busy.");
                        }
                    }
                    Duel duel = new Duel();
                    BackendMatch match = NewMatch(profile.Id, receiver.Id, false);
                    duel.StorageKey = match.StorageKey;
                    duel.RefereeId = match.RefereeId;
                    duel.EmitterId = profile.Id;
                    duel.EmitterName = profile.Gamertag;
                    duel.ReceiverId = receiver.Id;
                    duel.ReceiverName = receiver.Gamertag;
                    _duels[duel.StorageKey] = duel;
                    match.Members[profile.Id] = profile.Username;
                    match.Members[receiver.Id] = receiver.Username;
                    QueueNotification(receiver.Id, DuelUpdate(profile.Gamertag, "request", duel));
                    return Success(DuelJson(duel));
                }
                if (action == "reset")
                {
                    List<string> keys = new List<string>();
                    foreach (Duel duel in _duels.Values)
                    {
                        if (duel.EmitterId == profile.Id || duel.ReceiverId == profile.Id)
                        {
                            keys.Add(duel.StorageKey);
                        }
                    }
                    foreach (string key in keys)
                    {
                        Duel duel = _duels[key];
                        _duels.Remove(key);
                        QueueNotification(duel.EmitterId == profile.Id ? duel.ReceiverId : duel.EmitterId, DuelUpdate(profile.Gamertag, "cancel", duel));
                    }
                    return Success(new JObject());
                }
                Duel current;
                string storageKey = Str(body, "storageKey");
                if (storageKey == null || !_duels.TryGetValue(storageKey, out current))
                {
                    return Error(ErrorCodes.UNKOWN_DUEL, "Unknown duel.");
                }
                bool isEmitter = current.EmitterId == profile.Id;
                if (!isEmitter && current.ReceiverId != profile.Id)
                {
                    return Error(ErrorCodes.NOT_AUTHORIZED, "Not your duel.");
                }
                string otherId = isEmitter ? current.ReceiverId : current.EmitterId;
                switch (action)
                {
                    case "cancel":
                    case "decline":
                        _duels.Remove(storageKey);
                        QueueNotification(otherId, DuelUpdate(profile.Gamertag, action, current));
                        return Success(DuelJson(current));
                    case "accept":
                        if (isEmitter)
                        {
                            return Error(ErrorCodes.NOT_AUTHORIZED, "The emitter cannot accept.");
                        }
                        current.Accepted = true;
                        QueueNotification(otherId, DuelUpdate(profile.Gamertag, "accept", current));
                        return Success(DuelJson(current));
                    case "markAsReady":
                        {
                            string name = Str(body, "playerName");
                            string playerClass = Str(body, "playerClass");
                            string deckId = Str(body, "playerDeckId");
                            if (isEmitter)
                            {
                                current.EmitterReady = true;
                                current.EmitterClass = playerClass == null ? "None" : playerClass;
                                current.EmitterDeckId = deckId;
                                if (name != null)
                                {
                                    current.EmitterName = name;
                                }
                            }
                            else
                            {
                                current.ReceiverReady = true;
                                current.ReceiverClass = playerClass == null ? "None" : playerClass;
                                current.ReceiverDeckId = deckId;
                                if (name != null)
                                {
                                    current.ReceiverName = name;
                                }
                            }
                            if (current.EmitterReady && current.ReceiverReady)
                            {
                                foreach (string id in new string[] { current.EmitterId, current.ReceiverId })
                                {
                                    JObject ready = new JObject();
                                    ready["type"] = "duelReady";
                                    ready["info"] = DuelJson(current);
                                    QueueNotification(id, ready);
                                }
                            }
                            else
                            {
                                QueueNotification(otherId, DuelUpdate(profile.Gamertag, "await", current));
                            }
                            return Success(DuelJson(current));
                        }
                    default:
                        return null;
                }
            }
        }

        // === Leaderboard ===

        private BackendAnswer LeaderboardGet(BackendRequest request)
        {
            lock (_lock)
            {
                BackendProfile requester = ProfileFromToken(request.Json);
                if (requester == null)
                {
                    return Error(ErrorCodes.INVALID_TOKEN, "Invalid token.");
                }
                List<BackendProfile> ranked = new List<BackendProfile>();
                foreach (BackendProfile profile in _profiles.Values)
                {
                    if (profile.Initialized)
                    {
                        ranked.Add(profile);
                    }
                }
                ranked.Sort(delegate (BackendProfile a, BackendProfile b)
                {
                    int byRank = Int(a.Sec, "rank", 15).CompareTo(Int(b.Sec, "rank", 15));
                    if (byRank != 0)
                    {
                        return byRank;
                    }
                    int byStars = Int(b.Sec, "stars", 0).CompareTo(Int(a.Sec, "stars", 0));
                    if (byStars != 0)
                    {
                        return byStars;
                    }
                    return string.CompareOrdinal(a.Username, b.Username);
                });
                JArray entries = new JArray();
                for (int i = 0; i < ranked.Count; i++)
                {
                    JObject entry = new JObject();
                    entry["rank"] = Int(ranked[i].Sec, "rank", 15);
                    entry["stars"] = Int(ranked[i].Sec, "stars", 0);
                    entry["position"] = i + 1;
                    entry["username"] = ranked[i].Gamertag;
                    entry["requester"] = ranked[i] == requester;
                    entries.Add(entry);
                }
                return Success(entries);
            }
        }
    }

    public class BackendSentNotification
    {
        public BackendSentNotification(string profileId, string json)
        {
            ProfileId = profileId;
            Json = json;
        }

        public string ProfileId { get; private set; }

        public string Json { get; private set; }
    }

    internal class FriendRequest
    {
        public string Id;
        public string EmitterId;
        public string ReceiverId;
    }

    internal class Duel
    {
        public string StorageKey;
        public string RefereeId;
        public string EmitterId;
        public string EmitterName;
        public string EmitterClass = "None";
        public bool EmitterReady;
        public string EmitterDeckId;
        public string ReceiverId;
        public string ReceiverName;
        public string ReceiverClass = "None";
        public bool ReceiverReady;
        public string ReceiverDeckId;
        public bool Accepted;
    }
}
