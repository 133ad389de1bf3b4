/*
 * Client for the duel endpoints of the online service, which also tracks the single duel this
 * client takes part in. Outgoing calls wrap their arguments in a small payload object and post it
 * under "duels/v1/". Each call registers the caller's callback against the request, so a shared
 * response handler can find it later. Server notifications passed to ProcessUpdateNotification and
 * ProcessReadyNotification change the same DuelInfo that the local calls change. The service comes
 * from OnlineServiceLocator at construction and is returned to it by Dispose, after which no
 * request can be made.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    public class NodeDuelSystem
    {
        protected NodeOnlineService _service;
        /// <summary>
        /// Links each sent request to the caller's callback, so the shared response handlers, which
        /// only receive the request, can find it.
        /// </summary>
        private Dictionary<OnlineRequest, Action<NodeProfileEventArgs>> _callbackMapping;

        /// <summary>
        /// Null when no duel is active. It is set by SendInvite, a "request" update or a ready
        /// notification, and cleared by cancel, decline, Reset and a failed invite.
        /// </summary>
        private DuelInfo _currentInfo;

        public DuelInfo CurrentInfo
        {
            get { return _currentInfo; }
        }

        public NodeDuelSystem()
        {
            _service = OnlineServiceLocator.CreateOnlineService();
            _callbackMapping = new Dictionary<OnlineRequest, Action<NodeProfileEventArgs>>();
        }

        /// <summary>
        /// Builds the path from the action name, e.g. "cancel" becomes "duels/v1/cancel", and
        /// routes every response to updateRequestHandler. A null callback is not registered.
        /// </summary>
        private void SendCallbackedRequest<T>(string service, T payload, Action<NodeProfileEventArgs> callback)
        {
            OnlineRequest request = _service.createNewRequest(
                    "duels/v1/" + service,
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    updateRequestHandler
            );

            if (callback != null)
                _callbackMapping.Add(request, callback);

            _service.Request(request);
        }

        public void ProcessUpdateNotification(DuelUpdateNotification notification)
        {
            // Actions other than the five listed leave the state unchanged.
            switch (notification.action)
            {
                // An incoming challenge replaces any duel already held.
                case "request":
                    _currentInfo = notification.info;
                    break;
                case "accept":
                    HandleAcceptDuel();
                    break;
                case "decline":
                case "cancel":
                    _currentInfo = null;
                    break;
                case "await":
                    HandleOpponentReady();
                    break;
            }
        }

        private void HandleOpponentReady()
        {
            if(_currentInfo != null)
            {
                _currentInfo.opponentReady = true;
            } else
            {
                Debug.LogWarning("Cannot process the accept duel update, there isn't any duel active.");
            }
        }

        private void HandleAcceptDuel()
        {
            if (_currentInfo != null)
            {
                _currentInfo.challengeAccepted = true;
            }
            else
            {
                Debug.LogWarning("Cannot process the accept duel update, there isn't any duel active.");
            }
        }

        /// <summary>
        /// The whole record is replaced by the one carried in the notification.
        /// </summary>
        public void ProcessReadyNotification(DuelReadyNotification notification)
        {
            _currentInfo = notification.info;
        }

        public void CancelAllRequests()
        {
            _service.CancelAllRequests();
        }

        public void Dispose()
        {
            if (_service != null)
            {
                OnlineServiceLocator.DeleteOnlineService(_service);
                _service = null;
            }
        }

        /// <summary>
        /// Uses inviteRequestHandler because the invite response carries the duel record to store.
        /// The callback is registered even when it is null.
        /// </summary>
        public void SendInvite(string emitterToken, string receiverId, Action<NodeProfileEventArgs> callback)
        {
            CreateRequestData payload = new CreateRequestData(emitterToken, receiverId);
            OnlineRequest request = _service.createNewRequest(
                    "duels/v1/invite",
                    BestHTTP.HTTPMethods.Post,
                    payload,
                    inviteRequestHandler
            );

            _callbackMapping.Add(request, callback);
            _service.Request(request);
            // An empty record marks the duel as pending until inviteRequestHandler replaces it
            // with the server's record or clears it.
            _currentInfo = new DuelInfo();
        }

        public void CancelInvite(string token, string storageKey, Action<NodeProfileEventArgs> callback)
        {
            UpdateRequestData payload = new UpdateRequestData(token, storageKey);
            SendCallbackedRequest("cancel", payload, callback);
            // Local state is cleared at once, without waiting for the response.
            _currentInfo = null;
        }

        public void DeclineInvite(string token, string storageKey, Action<NodeProfileEventArgs> callback)
        {
            UpdateRequestData payload = new UpdateRequestData(token, storageKey);
            SendCallbackedRequest("decline", payload, callback);
            _currentInfo = null;
        }

        public void AcceptInvite(string token, string storageKey, Action<NodeProfileEventArgs> callback)
        {
            UpdateRequestData payload = new UpdateRequestData(token, storageKey);
            SendCallbackedRequest("accept", payload, callback);
            // Requires an active duel: with _currentInfo null, this line throws
            // NullReferenceException after the request has already been sent.
            _currentInfo.challengeAccepted = true;
        }

        public void MarkAsReady(string token, string storageKey, string playerName, string playerClass, string playerDeckId, Action<NodeProfileEventArgs> callback)
        {
            MarkAsReadyRequestData payload = new MarkAsReadyRequestData(token, storageKey, playerName, playerClass, playerDeckId);
            // Local state is not changed here; readiness only shows up through later
            // notifications.
            SendCallbackedRequest("markAsReady", payload, callback);
        }

        public void Reset(string token)
        {
            // Without an active duel nothing is sent. Otherwise the reset goes out with no
            // callback and the duel is cleared locally.
            if(_currentInfo != null)
            {
                ResetRequestData payload = new ResetRequestData(token);
                SendCallbackedRequest<ResetRequestData>("reset", payload, null);
                _currentInfo = null;
            }
        }

        protected void inviteRequestHandler(OnlineRequest request, object o)
        {
            // Clearing first means a failed invite leaves no active duel.
            _currentInfo = null;
            NodeProfileEventArgs error;
            if (request.Success)
            {
                FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer();
                // On success the response body is deserialized straight into _currentInfo.
                serializer.TryDeserialize(o as fsData, ref _currentInfo);
                error = new NodeProfileEventArgs();
            }
            else
            {
                error = new NodeProfileEventArgs(o);
            }

            // SendInvite always registers its request, so the lookup finds it; only a non-null
            // callback is run.
            Action<NodeProfileEventArgs> callback = _callbackMapping[request];
            if (callback != null) callback(error);
        }

        protected void updateRequestHandler(OnlineRequest request, object o)
        {
            // Success yields empty args, while failure wraps the response object as the error.
            NodeProfileEventArgs error = request.Success ? new NodeProfileEventArgs() : new NodeProfileEventArgs(o);
            // The key can be missing because SendCallbackedRequest skips null callbacks, as Reset
            // uses.
            if (_callbackMapping.ContainsKey(request))
            {
                Action<NodeProfileEventArgs> callback = _callbackMapping[request];
                 if (callback != null) callback(error);
            }
        }
    }

    /// <summary>
    /// Body of the invite request: the sender's token and the receiver's id.
    /// </summary>
    [Serializable]
    internal class CreateRequestData
    {
        public CreateRequestData(string token, string receiverId)
        {
            this.token = token;
            this.receiverId = receiverId;
        }

        public string token { get; private set; }
        public string receiverId { get; private set; }
    }

    /// <summary>
    /// Body shared by cancel, decline and accept: a token and the duel's storage key.
    /// </summary>
    [Serializable]
    internal class UpdateRequestData
    {
        public UpdateRequestData(string token, string storageKey)
        {
            this.token = token;
            this.storageKey = storageKey;
        }

        public string token { get; private set; }
        public string storageKey { get; private set; }
    }

    /// <summary>
    /// Body of markAsReady, which adds the player's name, class and deck id to the token and
    /// storage key.
    /// </summary>
    [Serializable]
    internal class MarkAsReadyRequestData
    {
        public MarkAsReadyRequestData(string token, string storageKey, string playerName, string playerClass, string playerDeckId)
        {
            this.token = token;
            this.storageKey = storageKey;
            this.playerName = playerName;
            this.playerClass = playerClass;
            this.playerDeckId = playerDeckId;
        }

        public string token { get; private set; }
        public string storageKey { get; private set; }
        public string playerName { get; private set; }
        public string playerClass { get; private set; }
        public string playerDeckId { get; private set; }
    }

    /// <summary>
    /// Body of the reset request, carrying only the token.
    /// </summary>
    [Serializable]
    internal class ResetRequestData
    {
        public ResetRequestData(string token)
        {
            this.token = token;
        }

        public string token { get; private set; }
    }

    /// <summary>
    /// Duel record as read from the server, describing the emitter, the receiver and the referee.
    /// The challengeAccepted and opponentReady fields are set locally by AcceptInvite and by the
    /// "accept" and "await" updates.
    /// </summary>
    [Serializable]
    public class DuelInfo
    {
        public string storageKey { get; private set; }

        public string emitterId { get; private set; }
        public string emitterName { get; private set; }
        public CharacterClassType emitterClass { get; private set; }
        public bool emitterReady { get; private set; }
        public string emitterDeckId { get; private set; }

        public string receiverId { get; private set; }
        public string receiverName { get; private set; }
        public CharacterClassType receiverClass { get; private set; }
        public bool receiverReady { get; private set; }
        public string receiverDeckId { get; private set; }

        public string refereeId { get; private set; }

        public bool challengeAccepted;

        public bool opponentReady;
    }
}
