/*
 * Client for the friends endpoints of the online service. It lists friends and pending invites;
 * sends, cancels, declines and accepts invites; removes friends; and links, unlinks and imports
 * Facebook friends. Each call other than the list builds a payload, creates a POST request under
 * "friends/v1/", stores the caller's callback against that request and sends it. The matching
 * handler then turns the response into NodeProfileEventArgs and runs the callback. The list call
 * instead broadcasts its result through the ListReceived event, and responses arrive as
 * FullSerializer fsData parsed into FriendListEventArgs or ImportFacebookFriendsResponse.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    public class NodeFriendSystem
    {
        protected NodeOnlineService _service;
        /// <summary>
        /// Links each request to its caller's callback; the handlers look it up using the request
        /// they receive.
        /// </summary>
        private Dictionary<OnlineRequest, Action<NodeProfileEventArgs>> _callbackMapping;
        public event EventHandler<NodeProfileEventArgs> ListReceived;
        public event EventHandler<NodeProfileEventArgs> SocialOperationCompleted;

        public NodeFriendSystem()
        {
            _service = OnlineServiceLocator.CreateOnlineService();
            _callbackMapping = new Dictionary<OnlineRequest, Action<NodeProfileEventArgs>>();
        }

        /// <summary>
        /// Taking the event's delegate as a parameter fixes the subscriber list at call time, so a
        /// handler removed meanwhile cannot leave a null to call.
        /// </summary>
        protected void invoke(object target, EventHandler<NodeProfileEventArgs> handler, NodeProfileEventArgs args)
        {
            var localHandler = handler;
            if (localHandler != null) localHandler(target, args);
        }

        public void CancelAllRequests()
        {
            _service.CancelAllRequests();
        }

        /// <summary>
        /// Returns the service to OnlineServiceLocator and nulls it. Later requests have no service
        /// to use, while repeated Dispose calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_service != null)
            {
                OnlineServiceLocator.DeleteOnlineService(_service);
                _service = null;
            }
        }

        /// <summary>
        /// The only GET call: the profile id is appended to the path, e.g. "friends/v1/list/42",
        /// and the result goes to ListReceived subscribers rather than to a callback.
        /// </summary>
        public void GetList(string profileId)
        {
            _service.Request<NoRequestData>("friends/v1/list/" + profileId, 
                                             BestHTTP.HTTPMethods.Get, new NoRequestData(), listReceivedHandler);
        }

        protected void listReceivedHandler(OnlineRequest request, object o)
        {
            // On success the body is parsed into friends and pending invites; on failure the
            // response object becomes the error.
            NodeProfileEventArgs args = request.Success ? new FriendListEventArgs(o as fsData) : new NodeProfileEventArgs(o);
            invoke(this, ListReceived, args);
        }

        public void SendRequest(string emitterToken, string receiverGamertag, Action<NodeProfileEventArgs> callback)
        {
            SendFriendInviteRequestData payload = new SendFriendInviteRequestData(emitterToken, receiverGamertag);
            OnlineRequest request = _service.createNewRequest(
                    "friends/v1/request",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    commonSocialRequestHandler
            );

            SendCallbackedRequest(request, callback);
        }

        /// <summary>
        /// The callback must be non-null, because commonSocialRequestHandler and
        /// importFacebookFriendsRequestHandler call it without a check.
        /// </summary>
        private void SendCallbackedRequest(OnlineRequest request, Action<NodeProfileEventArgs> callback)
        {
            _callbackMapping.Add(request, callback);
            _service.Request(request);
        }

        /// <summary>
        /// Shared handler for the request, cancel, decline, accept, remove and both Facebook link
        /// calls.
        /// </summary>
        protected void commonSocialRequestHandler(OnlineRequest request, object o)
        {
            NodeProfileEventArgs error = request.Success ? new NodeProfileEventArgs() : new NodeProfileEventArgs(o);
            // SocialOperationCompleted fires only on success, and before the caller's callback.
            if(request.Success)
            {
                invoke(this, SocialOperationCompleted, error);
            }
            _callbackMapping[request](error);
        }

        /// <summary>
        /// Cancel, decline and accept send the same body, a token and the invite id, and differ
        /// only in the endpoint.
        /// </summary>
        public void CancelRequest(string token, string requestId, Action<NodeProfileEventArgs> callback)
        {
            FriendInviteRequestData payload = new FriendInviteRequestData(token, requestId);
            OnlineRequest request = _service.createNewRequest(
                    "friends/v1/cancel",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    commonSocialRequestHandler
            );

            SendCallbackedRequest(request, callback);
        }

        public void DeclineFriendRequest(string token, string requestId, Action<NodeProfileEventArgs> callback)
        {
            FriendInviteRequestData payload = new FriendInviteRequestData(token, requestId);
            OnlineRequest request = _service.createNewRequest(
                    "friends/v1/decline",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    commonSocialRequestHandler
            );

            SendCallbackedRequest(request, callback);
        }

        public void AcceptFriendRequest(string token, string requestId, Action<NodeProfileEventArgs> callback)
        {
            FriendInviteRequestData payload = new FriendInviteRequestData(token, requestId);
            OnlineRequest request = _service.createNewRequest(
                    "friends/v1/accept",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    commonSocialRequestHandler
            );

            SendCallbackedRequest(request, callback);
        }

        /// <summary>
        /// The friend id goes into the body's removed field.
        /// </summary>
        public void RemoveFriend(string token, string friendId, Action<NodeProfileEventArgs> callback)
        {
            RemoveFriendRequestData payload = new RemoveFriendRequestData(token, friendId);
            OnlineRequest request = _service.createNewRequest(
                    "friends/v1/remove",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    commonSocialRequestHandler
            );

            SendCallbackedRequest(request, callback);
        }

        public void AssociateFacebookId(string token, string facebookId, Action<NodeProfileEventArgs> callback)
        {
            AssociateFacebookRequestData payload = new AssociateFacebookRequestData(token, facebookId);
            OnlineRequest request = _service.createNewRequest(
                    "friends/v1/associate-facebook",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    commonSocialRequestHandler
            );

            SendCallbackedRequest(request, callback);
        }

        public void DeassociateFacebookId(string token, string facebookId, Action<NodeProfileEventArgs> callback)
        {
            // Unlinking reuses the linking body, with the same token and Facebook id.
            AssociateFacebookRequestData payload = new AssociateFacebookRequestData(token, facebookId);
            OnlineRequest request = _service.createNewRequest(
                    "friends/v1/deassociate-facebook",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    commonSocialRequestHandler
            );

            SendCallbackedRequest(request, callback);
        }

        public void ImportFacebookFriends(string token, string[] facebookIds, Action<NodeProfileEventArgs> callback)
        {
            // Uses its own handler so that the per-id results of the import reach the caller.
            ImportFacebookFriendsRequestData payload = new ImportFacebookFriendsRequestData(token, facebookIds);
            OnlineRequest request = _service.createNewRequest(
                    "friends/v1/import-facebook-friends",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    importFacebookFriendsRequestHandler
            );

            SendCallbackedRequest(request, callback);
        }

        private void importFacebookFriendsRequestHandler(OnlineRequest request, object o)
        {
            // Parsing happens before the success check, so a failed response that carries fsData
            // is parsed and its warnings logged too. The parsed result is only passed on when the
            // request succeeded.
            ImportFacebookFriendsResponse response = ParseAndInterpretFacebookImport(o as fsData);
            FacebookImportFriendEventArgs error = request.Success ? new FacebookImportFriendEventArgs(response) : new FacebookImportFriendEventArgs(o);

            // No SocialOperationCompleted event is raised for imports; only the callback runs.
            Action<NodeProfileEventArgs> callback = _callbackMapping[request];
            callback(error);
        }

        /// <summary>
        /// Returns null when the response is not fsData; otherwise it builds the response and logs
        /// the per-id outcome.
        /// </summary>
        private ImportFacebookFriendsResponse ParseAndInterpretFacebookImport(fsData data)
        {
            if(data != null)
            {
                ImportFacebookFriendsResponse response = new ImportFacebookFriendsResponse(data);
                response.DisplayImportWarnings();
                return response;
            }

            return null;
        }
    }

    [Serializable]
    internal class SendFriendInviteRequestData
    {
        public SendFriendInviteRequestData(string token, string receiver)
        {
            this.token = token;
            this.receiver = receiver;
        }

        public string token { get; private set; }
        public string receiver { get; private set; }
    }

    [Serializable]
    internal class FriendInviteRequestData
    {
        public FriendInviteRequestData(string token, string requestId)
        {
            this.token = token;
            this.requestId = requestId;
        }

        public string token { get; private set; }
        public string requestId { get; private set; }
    }

    [Serializable]
    internal class RemoveFriendRequestData
    {
        public RemoveFriendRequestData(string token, string removed)
        {
            this.token = token;
            this.removed = removed;
        }

        public string token { get; private set; }
        public string removed { get; private set; }
    }

    /// <summary>
    /// Parses a friends list body holding optional "friends" and "pendingRequests" arrays into two
    /// lists; an absent array yields an empty list.
    /// </summary>
    public class FriendListEventArgs : NodeProfileEventArgs
    {
        public FriendListEventArgs(fsData source)
        {
            // source must be non-null, since AsDictionary is read without a check.
            Dictionary<string, fsData> converted = source.AsDictionary;
            FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer();
            Friends = new List<Friend>();
            PendingRequests = new List<FriendInvite>();

            ParseFriends(serializer, converted);
            ParsePendingRequests(serializer, converted);
        }

        /// <summary>
        /// Both lists are created before parsing, so they are never null, even for an empty body.
        /// </summary>
        public List<Friend> Friends { get; private set; }
        public List<FriendInvite> PendingRequests { get; private set; }

        private void ParseFriends(fsSerializer fs, Dictionary<string, fsData> source)
        {
            // Each entry is deserialized on its own. An entry that throws is logged and skipped,
            // so one bad entry does not drop the others.
            List<fsData> friends = source.ContainsKey("friends") ? source["friends"].AsList : new List<fsData>();
            foreach (fsData data in friends)
            {
                Friend cast = null;
                try
                {
                    fs.TryDeserialize(data, ref cast);
                }
                catch (Exception e)
                {
                    Debug.LogError("Fail to deserialize Flashcard. Serializer message : " + e.Message);
                }

                // Only a non-null result is kept.
                if (cast != null)
                {
                    Friends.Add(cast);
                }
            }
        }

        private void ParsePendingRequests(fsSerializer fs, Dictionary<string, fsData> source)
        {
            // Same per-entry handling as the friends array, applied to pending invites.
            List<fsData> requests = source.ContainsKey("pendingRequests") ? source["pendingRequests"].AsList : new List<fsData>();
            foreach (fsData data in requests)
            {
                FriendInvite cast = null;
                try
                {
                    fs.TryDeserialize(data, ref cast);
                }
                catch (Exception e)
                {
                    Debug.LogError("Fail to deserialize FriendInvite. Serializer message : " + e.Message);
                }

                if (cast != null)
                {
                    PendingRequests.Add(cast);
                }
            }
        }
    }

    /// <summary>
    /// Friend entry filled by deserialization from list data; it is also used inside FriendInvite.
    /// </summary>
    [Serializable]
    public class Friend
    {
        public string id { get; private set; }
        public string username { get; private set; }
        public string rank { get; private set; }
        public string position { get; private set; }

        public UserStatus status { get; private set; }
        public FriendSource source { get; private set; }
    }

    /// <summary>
    /// Pending invite entry from the list body, carrying an id, an isEmitter flag and a Friend.
    /// </summary>
    [Serializable]
    public class FriendInvite
    {
        public string id { get; private set; }
        public bool isEmitter { get; private set; }
        public Friend friend { get; private set; }
    }

    /// <summary>
    /// Body for both linking and unlinking a Facebook id; unlike the other payloads, its fields are
    /// public and writable.
    /// </summary>
    [Serializable]
    public class AssociateFacebookRequestData
    {
        public string token;
        public string facebookId;

        public AssociateFacebookRequestData(string token, string facebookId)
        {
            this.token = token;
            this.facebookId = facebookId;
        }
    }

    /// <summary>
    /// Body for importing friends: the token plus every Facebook id to import.
    /// </summary>
    [Serializable]
    public class ImportFacebookFriendsRequestData
    {
        public string token;
        public string[] facebookIds;

        public ImportFacebookFriendsRequestData(string token, string[] facebookIds)
        {
            this.token = token;
            this.facebookIds = facebookIds;
        }
    }
    
    /// <summary>
    /// Import outcome: results maps each key of the response's "results" object to "OK" or to a
    /// message giving the reason it was not imported.
    /// </summary>
    [Serializable]
    public class ImportFacebookFriendsResponse
    {
        public Dictionary<string, string> results;

        public ImportFacebookFriendsResponse(fsData source)
        {
            results = new Dictionary<string, string>();
            InitializeFromJson(source.AsDictionary);
        }

        private void InitializeFromJson(Dictionary<string, fsData> source)
        {
            // A missing "results" object leaves results empty, so the summary logs 0/0 and
            // HasAtLeastOneNewFriend returns false.
            Dictionary<string, fsData> resultsData = source.ContainsKey("results") ? source["results"].AsDictionary : new Dictionary<string, fsData>();
            foreach (KeyValuePair<string, fsData> kvp in resultsData)
            {
                string token = kvp.Key;
                string ok_or_message = kvp.Value.AsString;
                results.Add(token, ok_or_message);
            }
        }

        /// <summary>
        /// Counts the "OK" entries and logs a warning for each other entry. For example, three
        /// results of which two are "OK" give one warning and "Imported 2/3 Facebook friends."
        /// </summary>
        public void DisplayImportWarnings()
        {
            int importedFriendsCount = 0;
            foreach (var kvp in results)
            {
                string token = kvp.Key;
                string ok_or_message = kvp.Value;

                // The comparison is exact and case-sensitive: only the string "OK" counts as
                // imported.
                if (ok_or_message != "OK")
                {
                    Logger.LogWarning(string.Format("[Social] Cannot import friend '{0}' cause: {1}",
                                                    token, ok_or_message));
                }
                else
                {
                    importedFriendsCount += 1;
                }
            }

            Logger.Log(string.Format("[Social] Imported {0}/{1} Facebook friends.", importedFriendsCount, results.Count));
        }

        /// <summary>
        /// True when at least one value is exactly "OK"; false for an empty result.
        /// </summary>
        public bool HasAtLeastOneNewFriend()
        {
            return results.Values.Any((status) => status == "OK");
        }
    }

    /// <summary>
    /// Callback args for an import: on success Data holds the parsed response, and on failure Data
    /// stays null while the base class holds the error.
    /// </summary>
    public class FacebookImportFriendEventArgs: NodeProfileEventArgs
    {
        public readonly ImportFacebookFriendsResponse Data;

        public FacebookImportFriendEventArgs(ImportFacebookFriendsResponse response)
        {
            Data = response;
        }

        public FacebookImportFriendEventArgs(object error): base(error){}
    }
}
