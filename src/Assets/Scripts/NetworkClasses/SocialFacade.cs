using System;
using System.Collections.Generic;
using Assets.Scripts.Localization;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    public class SocialFacade
    {
        private readonly NodeProfile _profile;
        private SocialFacadeState _state;
        private NodeFriendSystem _friendSystem;
        private NodeDuelSystem _duelSystem;
        private NotificationClient _notificationClient;

        private List<Friend> _friends = new List<Friend>();
        private List<FriendInvite> _receivedFriendInvites = new List<FriendInvite>();
        private List<FriendInvite> _sentFriendInvites = new List<FriendInvite>();

        public event Action FriendListUpdated;
        public event Action<Notification> NotificationReceived;
        public event Action<bool> FacebookConnectionChangedState;
        public event Action MigrationRequested;

        public SocialFacade(NodeProfile profile)
        {
            _profile = profile;
            _state = SocialFacadeState.Uninitialized;
        }

        #region Properties

        public List<Friend> Friends
        {
            get { return _friends; }
        }

        public List<FriendInvite> ReceivedFriendInvites
        {
            get { return _receivedFriendInvites; }
        }

        public List<FriendInvite> SentFriendInvites
        {
            get { return _sentFriendInvites; }
        }

        public DuelInfo CurrentDuelInfo
        {
            get { return _duelSystem != null ? _duelSystem.CurrentInfo : null; }
        }

        public string CurrentProfileId
        {
            get { return _profile.id; }
        }

        public string CurrentPlayerToken
        {
            get { return _profile.token; }
        }

        public bool FacebookConnected
        {
            get { return _profile.ReadPublicData<bool>(NodeProfilePublicDataKeys.FacebookConnected); }
        }

        #endregion

        #region Life cycle

        public void Init()
        {
            if (_state != SocialFacadeState.Uninitialized)
            {
                return;
            }

            _friendSystem = new NodeFriendSystem();
            _friendSystem.ListReceived += FriendListReceivedHandler;
            _friendSystem.SocialOperationCompleted += SocialOperationCompletedHandler;

            _duelSystem = new NodeDuelSystem();

            _notificationClient = new NotificationClient();
            _notificationClient.NotificationReceived += NotificationReceivedHandler;
            _notificationClient.StartListening(_profile.token);

            _state = SocialFacadeState.Ready;

            RefreshFriendList();
        }

        public void Dispose()
        {
            if (_state != SocialFacadeState.Ready)
            {
                _state = SocialFacadeState.Disposed;
                return;
            }

            _friendSystem.ListReceived -= FriendListReceivedHandler;
            _friendSystem.SocialOperationCompleted -= SocialOperationCompletedHandler;
            _friendSystem.Dispose();

            _duelSystem.Dispose();

            _notificationClient.NotificationReceived -= NotificationReceivedHandler;
            _notificationClient.Dispose();

            _state = SocialFacadeState.Disposed;
        }

        #endregion

        #region Friends

        public void RefreshFriendList()
        {
            if (_state != SocialFacadeState.Ready)
            {
                return;
            }
            _friendSystem.GetList(_profile.id);
        }

        public Friend FindFriend(string friendId)
        {
            return _friends.Find(delegate(Friend friend) { return friend.id == friendId; });
        }

        public FriendInvite FindSentInvite(string friendId)
        {
            return FindInvite(_sentFriendInvites, friendId);
        }

        public FriendInvite FindReceivedInvite(string friendId)
        {
            return FindInvite(_receivedFriendInvites, friendId);
        }

        private static FriendInvite FindInvite(List<FriendInvite> invites, string friendId)
        {
            return invites.Find(delegate(FriendInvite invite) { return invite.friend != null && invite.friend.id == friendId; });
        }

        public void AddFriend(string gamertag, Action<NodeProfileEventArgs> callback)
        {
            _friendSystem.SendRequest(_profile.token, gamertag, callback);
        }

        public void CancelFriendInvite(string inviteId, Action<NodeProfileEventArgs> callback)
        {
            _friendSystem.CancelRequest(_profile.token, inviteId, callback);
        }

        public void AcceptFriendInvite(string inviteId, Action<NodeProfileEventArgs> callback)
        {
            _friendSystem.AcceptFriendRequest(_profile.token, inviteId, callback);
        }

        public void DeclineFriendInvite(string inviteId, Action<NodeProfileEventArgs> callback)
        {
            _friendSystem.DeclineFriendRequest(_profile.token, inviteId, callback);
        }

        public void RemoveFriend(string friendId, Action<NodeProfileEventArgs> callback)
        {
            _friendSystem.RemoveFriend(_profile.token, friendId, callback);
        }

        #endregion

        #region Duels

        public bool ChallengeFriend(string friendId, Action<NodeProfileEventArgs> callback)
        {
            if (_duelSystem.CurrentInfo != null || FindFriend(friendId) == null)
            {
                return false;
            }

            _duelSystem.SendInvite(_profile.token, friendId, callback);
            return true;
        }

        public void AcceptChallenge(Action<NodeProfileEventArgs> callback)
        {
            DuelInfo info = _duelSystem.CurrentInfo;
            if (info == null)
            {
                callback(NoActiveDuelError());
                return;
            }
            _duelSystem.AcceptInvite(_profile.token, info.storageKey, callback);
        }

        public void MarkAsReadyForChallenge(string playerName, string playerClass, string deckId, Action<NodeProfileEventArgs> callback)
        {
            DuelInfo info = _duelSystem.CurrentInfo;
            if (info == null)
            {
                callback(NoActiveDuelError());
                return;
            }
            _duelSystem.MarkAsReady(_profile.token, info.storageKey, playerName, playerClass, deckId, callback);
        }

        public void CancelChallenge(Action<NodeProfileEventArgs> callback)
        {
            DuelInfo info = _duelSystem.CurrentInfo;
            if (info == null)
            {
                callback(NoActiveDuelError());
                return;
            }
            _duelSystem.CancelInvite(_profile.token, info.storageKey, callback);
        }

        public void DeclineChallenge(Action<NodeProfileEventArgs> callback)
        {
            DuelInfo info = _duelSystem.CurrentInfo;
            if (info == null)
            {
                callback(NoActiveDuelError());
                return;
            }
            _duelSystem.DeclineInvite(_profile.token, info.storageKey, callback);
        }

        public void ResetChallenge()
        {
            if (_duelSystem != null)
            {
                _duelSystem.Reset(_profile.token);
            }
        }

        private static NodeProfileEventArgs NoActiveDuelError()
        {
            return new NodeProfileEventArgs((int)NOSEC.UNKNOWN, "There isn't any duel active.", null);
        }

        #endregion

        #region Facebook

        public void ConnectToFacebook(Action<bool, string> callback)
        {
            MsdkHandler.Instance.LoginToFacebook(delegate(bool isSuccess, MSDK.msdk_UserInfo userInfo)
            {
                if (!isSuccess || userInfo == null)
                {
                    callback(false, Strings.Get(StringID.MESSAGE_WARNING_FB_ACCOUNT_CONNECTION_FAILED));
                    return;
                }
                AssociateFacebook(userInfo.userId, callback);
            });
        }

        public void MsdkAutoConnectToSocialNetworks()
        {
            MsdkHandler.Instance.AttemptAutoConnect(delegate(bool success)
            {
                if (success && MsdkHandler.Instance.IsFacebookLoggedIn() && !FacebookConnected)
                {
                    AssociateFacebook(MsdkHandler.Instance.LoggedFacebookId, null);
                }
            });
        }

        public void DeassociateFacebook()
        {
            _friendSystem.DeassociateFacebookId(_profile.token, MsdkHandler.Instance.LoggedFacebookId, delegate(NodeProfileEventArgs args)
            {
                if (!args.success)
                {
                    Debug.LogWarningFormat("DeassociateFacebook failed with error ({0}): {1}", args.errorCode.ToString(), args.errorMessage);
                    return;
                }
                _profile.WritePublicData<bool>(NodeProfilePublicDataKeys.FacebookConnected, false);
                MsdkHandler.Instance.LogoutFromFacebook();
                TriggerFacebookConnectionChangedState(false);
            });
        }

        private void AssociateFacebook(string facebookId, Action<bool, string> callback)
        {
            _friendSystem.AssociateFacebookId(_profile.token, facebookId, delegate(NodeProfileEventArgs args)
            {
                if (args.success || args.errorCode == (int)NOSEC.FACEBOOK_ID_TAKEN_BY_REQUESTER)
                {
                    _profile.WritePublicData<bool>(NodeProfilePublicDataKeys.FacebookConnected, true);
                    TriggerFacebookConnectionChangedState(true);
                    ImportFacebookFriends();
                    if (callback != null)
                    {
                        callback(true, Strings.Get(StringID.MESSAGE_WARNING_FB_ACCOUNT_CREATION_SUCCESS));
                    }
                    return;
                }

                if (args.errorCode == (int)NOSEC.FACEBOOK_ID_ALREADY_TAKEN && VallaraSession.MainInstance != null && VallaraSession.MainInstance.IsAnonymous)
                {
                    var handler = MigrationRequested;
                    if (handler != null)
                    {
                        handler();
                    }
                    if (callback != null)
                    {
                        callback(false, Strings.Get(StringID.MESSAGE_WARNING_FB_ACCOUNT_ALREADY_USED));
                    }
                    return;
                }

                Debug.LogWarningFormat("AssociateFacebook failed with error ({0}): {1}", args.errorCode.ToString(), args.errorMessage);
                if (callback != null)
                {
                    callback(false, args.errorCode == (int)NOSEC.FACEBOOK_ID_ALREADY_TAKEN
                        ? Strings.Get(StringID.MESSAGE_WARNING_FB_ACCOUNT_ALREADY_USED)
                        : Strings.Get(StringID.MESSAGE_WARNING_FB_ACCOUNT_CONNECTION_FAILED));
                }
            });
        }

        private void ImportFacebookFriends()
        {
            MsdkHandler.Instance.GetFacebookFriends(delegate(FacebookGetFriendsResult result)
            {
                if (result == null || !result.IsSuccess || result.Friends.Count == 0)
                {
                    return;
                }

                string[] facebookIds = new string[result.Friends.Count];
                for (int i = 0; i < result.Friends.Count; i++)
                {
                    facebookIds[i] = result.Friends[i].userId;
                }

                _friendSystem.ImportFacebookFriends(_profile.token, facebookIds, delegate(NodeProfileEventArgs args)
                {
                    if (args.success)
                    {
                        RefreshFriendList();
                    }
                });
            });
        }

        private void TriggerFacebookConnectionChangedState(bool connected)
        {
            var handler = FacebookConnectionChangedState;
            if (handler != null)
            {
                handler(connected);
            }
        }

        #endregion

        #region Handlers

        private void FriendListReceivedHandler(object sender, NodeProfileEventArgs e)
        {
            FriendListEventArgs list = e as FriendListEventArgs;
            if (list == null)
            {
                Debug.LogWarningFormat("Unable to get the friend list ({0}): {1}", e.errorCode.ToString(), e.errorMessage);
                return;
            }

            _friends = list.Friends;
            _receivedFriendInvites = list.PendingRequests.FindAll(delegate(FriendInvite invite) { return !invite.isEmitter; });
            _sentFriendInvites = list.PendingRequests.FindAll(delegate(FriendInvite invite) { return invite.isEmitter; });

            var handler = FriendListUpdated;
            if (handler != null)
            {
                handler();
            }
        }

        private void SocialOperationCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            RefreshFriendList();
        }

        private void NotificationReceivedHandler(Notification notification)
        {
            switch (notification.type)
            {
                case NotificationType.FRIEND_UPDATE:
                case NotificationType.STATUS_UPDATE:
                case NotificationType.RANK_UPDATE:
                    RefreshFriendList();
                    break;
                case NotificationType.DUEL_UPDATE:
                    _duelSystem.ProcessUpdateNotification((DuelUpdateNotification)notification);
                    break;
                case NotificationType.DUEL_READY:
                    _duelSystem.ProcessReadyNotification((DuelReadyNotification)notification);
                    break;
            }

            var handler = NotificationReceived;
            if (handler != null)
            {
                handler(notification);
            }
        }

        #endregion
    }
}
