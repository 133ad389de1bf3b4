/*
 * Drives a persistent slide-in social sidebar. The sidebar shows friend, invite and Facebook
 * panels and turns server notifications into friend and duel callbacks. SpawnSocialUi loads the
 * prefab, whose Awake builds the three panels hidden. Init then creates a SocialFacade for the
 * profile and subscribes to its friend list, notification, Facebook and migration events. Panel
 * actions go to the facade with a response callback, and responses and notifications are passed to
 * outside code through the UnityAction properties, each checked for null before it is called.
 * Opening and closing slide the container with iTween, and Clear unsubscribes, disposes the facade
 * and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.NetworkClasses;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Social
{
    public class SocialUI : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Name of the prefab asset that SpawnSocialUi loads from the player asset bundle.
        /// </summary>
        private const string SocialUiPrefabName = "SocialUI";

        #endregion

        #region Properties / Events

        /// <summary>
        /// Raised with the gamertag typed in the invite panel once an add-friend request succeeds.
        /// </summary>
        public UnityAction<string> InvitationSentAction { get; set; }
        public UnityAction<string> InvitationReceivedAction { get; set; }
        /// <summary>
        /// Raised with that same typed gamertag and the server error code when the add-friend
        /// request fails.
        /// </summary>
        public UnityAction<string,int> InvitationSentErrorAction {get;set;}
        /// <summary>
        /// Raised with the friend's username and id when a removal is requested from the remove
        /// panel; no removal is done until RemoveFriend is called.
        /// </summary>
        public UnityAction<string, string> RemoveFriendAction { get; set; }

        /// <summary>
        /// Raised with the challenged friend's username after the challenge request succeeds, or
        /// with "???" when that friend is not in the friend list.
        /// </summary>
        public UnityAction<string> ChallengeFriendAction { get; set; }
        public UnityAction<string> ChallengeReceivedAction { get; set; }
        public UnityAction<string> ChallengeAwaitingFriend { get; set; }
        public UnityAction<string> ChallengeDeclinedByFriendAction { get; set; }
        public UnityAction<string> ChallengeCancelledByFriendAction { get; set; }
        /// <summary>
        /// Raised when the local player's accept succeeds or when the friend accepts our challenge,
        /// so class selection can start.
        /// </summary>
        public UnityAction ChooseClassForChallengeAction { get; set; }
        /// <summary>
        /// Raised from a duelReady notification once the session, gateway and menu mode are set up
        /// for the match.
        /// </summary>
        public UnityAction<MatchInfo> ChallengeReadyAction { get; set; }
        /// <summary>
        /// Receives the server error code and message from any failed challenge request; the
        /// challenge is reset before it is raised.
        /// </summary>
        public UnityAction<int, string> ChallengeErrorAction { get; set; }
        /// <summary>
        /// Created in Awake and invoked at the end of every open or close slide.
        /// </summary>
        public UnityEvent OpenCloseAnimationEndedEvent { get; private set; }

        public UnityAction<bool> FacebookConnectionChangedState { get; set; }

        public UnityAction MigrationWithFacebookRequested { get; set; }

        #endregion

        #region Editor props

        [SerializeField]
        private FriendEntry _friendEntryPrefab;
        [SerializeField]
        private InviteFriendPanel _inviteFriendPanelPrefab;
        [SerializeField]
        private RemoveFriendPanel _removeFriendPanelPrefab;
        [SerializeField]
        private FriendOverviewPanel _friendOverviewPanelPrefab;
        [SerializeField]
        private RectTransform _globalContainer;
        [SerializeField]
        private RectTransform _panelContainer;
        [SerializeField]
        private Button _overlay;
        [SerializeField]
        private Button _arrowButton;
        [SerializeField]
        private TextMeshProUGUI _notificationCountText;

        #endregion

        #region Private fields

        /// <summary>
        /// Set by Init and cleared by Clear; most public methods use it without a null check, so
        /// they need a successful Init first.
        /// </summary>
        private SocialFacade _socialFacade;
        private InviteFriendPanel _inviteFriendPanel;
        private RemoveFriendPanel _removeFriendPanel;
        private FriendOverviewPanel _friendOverviewPanel;
        /// <summary>
        /// The panel currently shown inside the sidebar, or null when none is shown.
        /// </summary>
        private SocialPanel _activePanel;

        /// <summary>
        /// Anchored position of the container as laid out in the prefab, captured in Awake before
        /// any slide; closing slides x back to this value.
        /// </summary>
        private Vector2 _initialGlobalContainerPos;
        /// <summary>
        /// Set as soon as a slide starts, not when it ends, so OnGlobalPanelMoveEnded sees the
        /// target state.
        /// </summary>
        private bool _isOpened;
        /// <summary>
        /// Do not allow to connect/disconnect to facebook again until the previous request is complete.
        /// </summary>
        private bool _isConnectingToFacebook;
        #endregion

        #region Monobehaviour

        private void Awake()
        {
            _isOpened = false;
            // Must be read before anything moves the container, because it is the closed position
            // used by every later close.
            _initialGlobalContainerPos = _globalContainer.anchoredPosition;

            _overlay.onClick.AddListener(OverlayButtonHandler);
            // The overlay stays hidden until an open slide finishes; OnGlobalPanelMoveEnded then
            // matches it to _isOpened.
            _overlay.gameObject.SetActive(false);

            // The panels are built here, so they already exist when SpawnSocialUi calls Init,
            // which writes the gamertag to the overview panel.
            InitInviteFriendPanel();
            InitRemoveFriendPanel();
            InitFriendOverviewPanel();

            ClearNotificationsCount();

            OpenCloseAnimationEndedEvent = new UnityEvent();

            // Keeps the sidebar alive across scene loads, so only Clear removes it.
            DontDestroyOnLoad(gameObject);
            gameObject.EnableBestCanvasScaler();
        }

        private void OnEnable()
        {
            // Adding here and removing in OnDisable keeps one arrow listener per enable cycle
            // instead of piling up duplicates.
            if (_arrowButton != null)
            {
                _arrowButton.onClick.AddListener(ArrowButtonHandler);
            }
        }

        private void OnDisable()
        {
            if (_arrowButton != null)
            {
                _arrowButton.onClick.RemoveListener(ArrowButtonHandler);
            }
        }
        #endregion Monobehaviour

        #region Properties

        /// <summary>
        /// True from a successful Init until Clear; stays false if Init was given a null profile.
        /// </summary>
        public bool IsInitialized
        {
            get { return _socialFacade != null; }
        }

        public bool IsOpened
        {
            get { return _isOpened; }
        }

        /// <summary>
        /// Reads the facade directly, so this needs a successful Init first.
        /// </summary>
        public bool FacebookConnected
        {
            get { return _socialFacade.FacebookConnected; }
        }
        #endregion

        #region Init panels
        /// <summary>
        /// Instantiates a panel prefab under the panel container and sizes it to the canvas
        /// scaler's reference resolution, so each panel covers the reference canvas.
        /// </summary>
        private T InstantiateSocialPanel<T>(T prefab) where T : SocialPanel
        {
            T panel = Instantiate(prefab);
            panel.SetFriendEntryPrefab(_friendEntryPrefab);

            // set panel transform values
            panel.transform.SetParent(_panelContainer);
            // SetParent keeps the world transform by default, so the local position and scale are
            // reset afterwards to sit the panel at the container's anchor at unit scale.
            panel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            panel.transform.localScale = Vector3.one;

            // set panel size
            RectTransform panelRectTransform = panel.GetComponent<RectTransform>();
            CanvasScaler scaler = gameObject.GetBestCanvasScaler();
            // For example, a reference resolution of 1920 by 1080 gives every panel a sizeDelta of
            // 1920 by 1080.
            panelRectTransform.sizeDelta = new Vector2(scaler.referenceResolution.x, scaler.referenceResolution.y);
            return panel;
        }

        private void InitInviteFriendPanel()
        {
            // Sending an invite and cancelling a pending one both go through handlers that call
            // the facade and report back through response methods.
            _inviteFriendPanel = InstantiateSocialPanel(_inviteFriendPanelPrefab);
            _inviteFriendPanel.SendFriendInviteAction += AddFriendHandler;
            _inviteFriendPanel.CancelInviteAction += CancelFriendInviteHandler;
            _inviteFriendPanel.BackButton.onClick.AddListener(BackToOverviewButtonHandler);
            _inviteFriendPanel.Hide();
        }

        private void InitRemoveFriendPanel()
        {
            _removeFriendPanel = InstantiateSocialPanel(_removeFriendPanelPrefab);
            // The remove panel only raises RemoveFriendHandler; the request itself is sent through
            // the public RemoveFriend.
            _removeFriendPanel.RemoveFriendAction += RemoveFriendHandler;
            _removeFriendPanel.BackButton.onClick.AddListener(BackToOverviewButtonHandler);
            _removeFriendPanel.Hide();
        }

        /// <summary>
        /// The overview panel is the hub: its buttons switch to the invite or remove panels or
        /// start a Facebook login, and its rows accept or decline invites and challenge friends.
        /// </summary>
        private void InitFriendOverviewPanel()
        {
            _friendOverviewPanel = InstantiateSocialPanel(_friendOverviewPanelPrefab);
            _friendOverviewPanel.AddFriendsButtonClickedEvent.AddListener(AddFriendsButtonHandler);
            _friendOverviewPanel.RemoveFriendsButtonClickedEvent.AddListener(RemoveFriendsButtonHandler);
            _friendOverviewPanel.FacebookButtonClickedEvent.AddListener(FacebookButtonHandler);
            _friendOverviewPanel.AcceptInviteAction += AcceptFriendInviteHandler;
            _friendOverviewPanel.DeclineInviteAction += DeclineFriendInviteHandler;
            _friendOverviewPanel.ChallengeFriendAction += ChallengeFriendHandler;
            _friendOverviewPanel.Hide();
        }
        #endregion Init panels

        #region Public methods
        /// <summary>
        /// Unsubscribes from the facade before disposing it, so facade events cannot reach this
        /// object after it is destroyed.
        /// </summary>
        public void Clear()
        {
            if (_socialFacade != null)
            {
                _socialFacade.MigrationRequested -= MigrationRequestedHandler;
                _socialFacade.FriendListUpdated -= OnFriendListUpdated;
                _socialFacade.NotificationReceived -= NotificationReceivedHandler;
                _socialFacade.FacebookConnectionChangedState -= OnFacebookConnectionComplete;

                _socialFacade.Dispose();
            }

            _socialFacade = null;
            // Destroys the whole sidebar at once; the component cannot be used after this call.
            DestroyImmediate(gameObject);
        }

        /// <summary>
        /// Starts the coroutine on this component, so the connection attempt runs after the given
        /// delay in seconds.
        /// </summary>
        public void MsdkAutoConnectToSocialNetworks(float delay)
        {
            Debug.Log("FB_MIGRATION_TEST [15] MsdkAutoConnectToSocialNetworks");
            StartCoroutine(MsdkAutoConnectToSocialNetworksCoroutine(delay));
        }

        public IEnumerator MsdkAutoConnectToSocialNetworksCoroutine(float delay)
        {
            Debug.Log("FB_MIGRATION_TEST [16] MsdkAutoConnectToSocialNetworksCoroutine");
            yield return new WaitForSeconds(delay);
            // Runs only after the wait, and only if the component is still alive and active to
            // keep the coroutine running.
            _socialFacade.MsdkAutoConnectToSocialNetworks();
        }

        /// <summary>
        /// Loads the prefab synchronously, instantiates it so Awake runs, then initializes it with
        /// the profile and names the object, for example "SocialUI_" followed by the gamertag.
        /// </summary>
        public static SocialUI SpawnSocialUi(NodeProfile profile)
        {
            SocialUI socialUiPrefab = AssetBundleManager.LoadAssetSync<SocialUI>(EAssetBundle.player, SocialUiPrefabName);
            SocialUI socialUi = Instantiate(socialUiPrefab);
            socialUi.Init(profile);
            socialUi.name = "SocialUI_" + profile.gamertag;
            return socialUi;
        }

        private void Init(NodeProfile profile)
        {
            if (profile == null)
            {
                Debug.LogError("Attempt to initialize SocialUI with a null profile");
                return;
            }

            // The facade is initialized before the handlers are attached, and the notification
            // count then reads its friend list straight away.
            _socialFacade = new SocialFacade(profile);
            _socialFacade.Init();

            _socialFacade.FriendListUpdated += OnFriendListUpdated;
            _socialFacade.NotificationReceived += NotificationReceivedHandler;
            _socialFacade.FacebookConnectionChangedState += OnFacebookConnectionComplete;
            _socialFacade.MigrationRequested += MigrationRequestedHandler;

            RefreshNotificationsCount();
            _friendOverviewPanel.SetGamertag(profile.gamertag.ToString());
        }

        /// <summary>
        /// Set the given panel as the active one
        /// </summary>
        private void SetActivePanel(SocialPanel panel)
        {
            // Hides the previous panel first, so only one panel is ever shown, then refreshes the
            // new one from the facade's current data.
            HideActivePanel();
            _activePanel = panel;
            _activePanel.Show();
            _activePanel.Refresh(_socialFacade);
        }

        private void SetOverviewPanel()
        {
            SetActivePanel(_friendOverviewPanel);
            // The overview is the only panel that also shows the Facebook link state, so it is
            // synced each time the overview is shown.
            _friendOverviewPanel.SetConnectedToFacebook(_socialFacade.FacebookConnected);
        }

        /// <summary>
        /// Hide current active panel (Overview is not saved)
        /// </summary>
        private void HideActivePanel()
        {
            if (_activePanel != null)
            {
                _activePanel.Hide();
            }
            _activePanel = null;
        }

        /// <summary>
        /// Called on every friend list update; does nothing while no panel is shown.
        /// </summary>
        private void RefreshActivePanel()
        {
            if (_activePanel != null)
            {
                _activePanel.Refresh(_socialFacade);
            }
        }

        /// <summary>
        /// Goes through ArrowButtonHandler rather than SetVisible, so the Android back-key listener
        /// pushed on open is popped.
        /// </summary>
        public void Close()
        {
            if (_isOpened)
            {
                ArrowButtonHandler();
            }
        }

        /// <summary>
        /// Starts an iTween slide of the container toward the open or closed x position; the y
        /// target is 0 in both directions.
        /// </summary>
        private void SetVisible(bool visible)
        {
            // already in the right configuration
            if (_isOpened == visible)
            {
                return;
            }

            // Stops any running slide so a quick toggle restarts from the current position instead
            // of fighting an older tween.
            iTween.Stop(_globalContainer.gameObject);

            Vector2 targetPos = Vector2.zero;
            if (visible)
            {
                SoundManager.Instance.PlaySound(GameSound.SocialPanelOpen);
                // Opening always shows the overview panel first, whatever panel was active before.
                SetOverviewPanel();
                targetPos.x = 0f;
            }
            else
            {
                SoundManager.Instance.PlaySound(GameSound.SocialPanelClose);
                targetPos.x = _initialGlobalContainerPos.x;
            }

            Hashtable ht = new Hashtable();
            ht.Add("from", _globalContainer.anchoredPosition);
            ht.Add("to", targetPos);
            ht.Add("time", 0.2f);
            // iTween calls these handlers by method name on this game object, so renaming
            // OnUpdateGlobalPanelPos or OnGlobalPanelMoveEnded stops the slide from moving or
            // finishing.
            ht.Add("onupdate", "OnUpdateGlobalPanelPos");
            ht.Add("onupdatetarget", gameObject);
            ht.Add("oncomplete", "OnGlobalPanelMoveEnded");
            ht.Add("oncompletetarget", gameObject);
            iTween.ValueTo(_globalContainer.gameObject, ht);
            // Updated right after the tween starts, so a second toggle during the slide reverses
            // direction.
            _isOpened = visible;
        }

        /// <summary>
        /// Refresh the visual indicator for the notifications, based on the number of online friends
        /// </summary>
        private void RefreshNotificationsCount()
        {
            int onlineFriends = 0;
            // Counts friends whose status is anything other than Offline; with three friends of
            // which one is Offline, the text shows "2", and with no friends it shows "0".
            for (int i = 0; i < _socialFacade.Friends.Count; ++i)
            {
                if (_socialFacade.Friends[i].status != UserStatus.Offline)
                {
                    ++onlineFriends;
                }
            }
            _notificationCountText.text = onlineFriends.ToString();
        }

        private void ClearNotificationsCount()
        {
            // Empty text, rather than "0", is shown until Init computes the real count.
            _notificationCountText.text = string.Empty;
        }

        #endregion

        #region Event Handlers
        private void MigrationRequestedHandler()
        {
            Debug.Log("FB_MIGRATION_TEST [3] MigrationRequestedHandler");

            if (MigrationWithFacebookRequested != null)
            {
                MigrationWithFacebookRequested();
            }
        }


        /// <summary>
        /// Both the visible panel and the counter are recomputed from the facade's current friend
        /// list.
        /// </summary>
        private void OnFriendListUpdated()
        {
            RefreshActivePanel();
            RefreshNotificationsCount();
        }

        private void NotificationReceivedHandler(Notification notification)
        {
            // The type string picks the notification subclass; if the object is not of that
            // subclass, the cast throws InvalidCastException.
            switch (notification.type)
            {
                case "duelUpdate":
                    // A duel update covers the whole friend challenge handshake and is dispatched
                    // again on its action.
                    DuelUpdateNotificationHandler((DuelUpdateNotification)notification);
                    break;
                case "duelReady":
                    // A duelReady notification starts the match.
                    ChallengeReadyHandler((DuelReadyNotification)notification);
                    break;
                case "friendUpdate":
                    FriendUpdateNotificationHandler((FriendUpdateNotification)notification);
                    break;
                case "statusUpdate":
                    StatusUpdateNotificationHandler((StatusUpdateNotification)notification);
                    break;
                case "simpleMessage":
                    SimpleMessageNotificationHandler((SimpleMessageNotification)notification);
                    break;
                default:
                    Debug.LogWarningFormat("The notifications of type {0} are not managed yet in SocialUi!", notification.type);
                    break;
            }
        }

        private void DuelUpdateNotificationHandler(DuelUpdateNotification notification)
        {
            // Actions not listed here are ignored without logging.
            switch (notification.action)
            {
                case "accept":
                    // "accept" here means the friend accepted our challenge, so the local player
                    // goes on to class selection.
                    ChallengeAcceptedByFriendHandler(notification.username);
                    break;
                case "decline":
                    ChallengeDeclinedByFriendHandler(notification.username);
                    break;
                case "cancel":
                    ChallengeCancelledByFriendHandler(notification.username);
                    break;
                case "request":
                    ChallengeFriendReceivedHandler(notification.username);
                    break;
                case "await":
                    ChallengeAwaitingFriendHandler(notification.username);
                    break;
            }
        }

        private void FriendUpdateNotificationHandler(FriendUpdateNotification notification)
        {
            // Only incoming friend requests are passed on; other friend actions are ignored.
            switch (notification.action)
            {
                case "request":
                    FriendInviteReceivedHandler(notification.username);
                    break;
            }
        }

        private void StatusUpdateNotificationHandler(StatusUpdateNotification notification)
        {
        }

        /// <summary>
        /// Keeps the overview panel's Facebook state in step with the facade before telling outside
        /// listeners.
        /// </summary>
        private void OnFacebookConnectionComplete(bool facebookConnected)
        {
            _friendOverviewPanel.SetConnectedToFacebook(facebookConnected);

            if (FacebookConnectionChangedState != null)
            {
                FacebookConnectionChangedState(facebookConnected);
            }
        }

        private void SimpleMessageNotificationHandler(SimpleMessageNotification notification)
        {
        }

        private void ArrowButtonHandler()
        {
            // Toggles the sidebar; after SetVisible, _isOpened already holds the new state.
            SetVisible(!_isOpened);
            if (_isOpened)
            {
                // While open, the Android back key runs this handler again, which closes the
                // sidebar and pops the listener.
                MsdkHandler.Instance.PushAndroidBackKeyListner(ArrowButtonHandler);
            }
            else
            {
                MsdkHandler.Instance.PopAndroidBackKeyListner();
            }
        }

        private void OverlayButtonHandler()
        {
            Close();
        }

        private void OnUpdateGlobalPanelPos(Vector2 anchoredPosition)
        {
            // Called by iTween on every frame of the slide with the interpolated position.
            _globalContainer.anchoredPosition = anchoredPosition;
        }

        private void OnGlobalPanelMoveEnded()
        {
            // The overlay is enabled only after an open finishes and disabled after a close, so it
            // blocks clicks only while the sidebar is fully open.
            _overlay.gameObject.SetActive(_isOpened);

            if (!_isOpened)
            {
                // Panels are hidden after the close slide, not before it, so the content stays
                // visible while it slides out.
                HideActivePanel();
            }

            OpenCloseAnimationEndedEvent.Invoke();
        }

        private void AddFriendsButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            SetActivePanel(_inviteFriendPanel);
        }

        private void RemoveFriendsButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            SetActivePanel(_removeFriendPanel);
        }

        private void FacebookButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            LoginToFacebook();
        }

        /// <summary>
        /// Clears the guard set by LoginToFacebook, so another connect attempt is allowed after
        /// this callback.
        /// </summary>
        private void FacebookConnectionCallback(bool success, string message)
        {
            _isConnectingToFacebook = false;

            if (success)
            {
                GenericPopup.OpenPopup("Facebook Connection", message, EPopupType.Alert);
            }
            else
            {
                GenericPopup.OpenPopupError(message);
            }
        }

        private void BackToOverviewButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            SetOverviewPanel();
        }

        private void AddFriendHandler(string gamertag)
        {
            _socialFacade.AddFriend(gamertag, AddFriendHandlerResponse);
            // The invite panel stays non-interactive until AddFriendHandlerResponse runs, to block
            // a second send while the request is pending.
            _inviteFriendPanel.SetInviteFriendPanelInteractable(false);
        }

        private void AddFriendHandlerResponse(NodeProfileEventArgs args)
        {
            // The name is read from the input field when the response arrives, not taken from the
            // gamertag that was sent.
            string invitedUserName = _inviteFriendPanel.GamertagInput;
            if (args.success)
            {
                if (InvitationSentAction != null)
                {
                    InvitationSentAction(invitedUserName);
                }
            }
            else
            {
                if (InvitationSentErrorAction != null)
                {
                    InvitationSentErrorAction(invitedUserName, args.errorCode);
                }
                Debug.LogWarningFormat("AddFriend failed with error ({0}): {1}", args.errorCode.ToString(), args.errorMessage);
            }
            // Re-enabled on success and on failure alike.
            _inviteFriendPanel.SetInviteFriendPanelInteractable(true);
        }

        private void RemoveFriendHandler(string friendId)
        {
            // Only looks up the username and raises RemoveFriendAction; the friend is not removed
            // here.
            Friend friend = _socialFacade.FindFriend(friendId);
            string friendUserName = friend.username;
            if (RemoveFriendAction != null)
            {
                RemoveFriendAction.Invoke(friendUserName, friendId);
            }
        }

        private void RemoveFriendHandlerResponse(NodeProfileEventArgs args)
        {
            if (args.success)
            {
                // After a successful removal that empties the friend list, the sidebar goes back
                // to the overview.
                if (_socialFacade.Friends.Count == 0)
                {
                    SetOverviewPanel();
                }
            }
            else
            {
                Debug.LogErrorFormat("RemoveFriend failed with error ({0}): {1}", args.errorCode.ToString(), args.errorMessage);
            }
        }

        private void CancelFriendInviteHandler(string friendId)
        {
            // Sent invites are looked up by the friend's id, but the cancel request uses the
            // invite's own id; no request is sent when no invite is found.
            FriendInvite invite = _socialFacade.FindSentInvite(friendId);
            if (invite != null)
            {
                _socialFacade.CancelFriendInvite(invite.id, CancelFriendInviteHandlerResponse);
            }
            else
            {
                Debug.LogError("SocialUI - Unable to find any invite from friend of id " + friendId);
            }
        }

        private void CancelFriendInviteHandlerResponse(NodeProfileEventArgs args)
        {
            if (!args.success)
            {
                Debug.LogErrorFormat("CancelFriendInvite failed with error ({0}): {1}", args.errorCode.ToString(), args.errorMessage);
            }
        }

        private void FriendInviteReceivedHandler(string username)
        {
            if (InvitationReceivedAction != null)
            {
                InvitationReceivedAction(username);
            }
        }

        private void AcceptFriendInviteHandler(string friendId)
        {
            // Received invites are looked up by the friend's id and accepted by invite id; no
            // request is sent when no invite is found.
            FriendInvite invite = _socialFacade.FindReceivedInvite(friendId);
            if (invite != null)
            {
                _socialFacade.AcceptFriendInvite(invite.id, AcceptFriendInviteHandlerResponse);
            }
            else
            {
                Debug.LogError("SocialUI - Unable to find any invite from friend of id " + friendId);
            }
        }

        private void AcceptFriendInviteHandlerResponse(NodeProfileEventArgs args)
        {
            if (!args.success)
            {
                Debug.LogErrorFormat("AcceptFriendInvite failed with error ({0}): {1}", args.errorCode.ToString(), args.errorMessage);
            }
        }

        private void DeclineFriendInviteHandler(string friendId)
        {
            // Same lookup as accepting: a received invite found by friend id, declined by invite
            // id, or an error logged when none is found.
            FriendInvite invite = _socialFacade.FindReceivedInvite(friendId);
            if (invite != null)
            {
                _socialFacade.DeclineFriendInvite(invite.id, DeclineFriendInviteHandlerResponse);
            }
            else
            {
                Debug.LogError("SocialUI - Unable to find any invite from friend of id " + friendId);
            }
        }

        private void DeclineFriendInviteHandlerResponse(NodeProfileEventArgs args)
        {
            if (!args.success)
            {
                Debug.LogErrorFormat("DeclineFriendInvite failed with error ({0}): {1}", args.errorCode.ToString(), args.errorMessage);
            }
        }

        private void ChallengeFriendHandler(string friendId)
        {
            // When the facade reports that the challenge could not be sent, its challenge state is
            // reset at once, since no response will follow.
            if (!_socialFacade.ChallengeFriend(friendId, ChallengeFriendHandlerResponse))
            {
                _socialFacade.ResetChallenge();
            }
        }

        private void ChallengeFriendHandlerResponse(NodeProfileEventArgs args)
        {
            // If the challenge was reset or the facade cleared before the response arrived, the
            // response is ignored; the same guard is used in the other challenge responses.
            if (_socialFacade == null || _socialFacade.CurrentDuelInfo == null)
            {
                return;
            }

            // The challenged friend is found from the receiver id in the current duel info, since
            // the response carries no name.
            Friend challengedFriend = _socialFacade.FindFriend(_socialFacade.CurrentDuelInfo.receiverId);
			if (args.success)
			{
                if (ChallengeFriendAction != null)
                {
                    ChallengeFriendAction(challengedFriend != null ? challengedFriend.username : "???");
                }
            }
            else
            {
                Debug.LogErrorFormat("ChallengeFriend failed with error ({0}): {1}", args.errorCode.ToString(), args.errorMessage);
                _socialFacade.ResetChallenge();
                if (ChallengeErrorAction != null)
                {
                    ChallengeErrorAction(args.errorCode, args.errorMessage);
                }
            }
        }

        private void ChallengeFriendReceivedHandler(string opponentUsername)
        {
            if (ChallengeReceivedAction != null)
            {
                ChallengeReceivedAction(opponentUsername);
            }
        }

        private void ChallengeAwaitingFriendHandler(string opponentUsername)
        {
            if (ChallengeAwaitingFriend != null)
            {
                ChallengeAwaitingFriend(opponentUsername);
            }
        }

        /// <summary>
        /// Success means the local player accepted a friend's challenge and moves on to class
        /// selection.
        /// </summary>
        private void AcceptChallengeResponse(NodeProfileEventArgs args)
        {
            if (_socialFacade == null || _socialFacade.CurrentDuelInfo == null)
            {
                return;
            }

            if (args.success)
            {
                //Opponent is now known and we should now show his profile
                if (ChooseClassForChallengeAction != null)
                {
                    ChooseClassForChallengeAction();
                }
            }
            else
            {
                Debug.LogError("An error occured while accepting the challenge.");
                _socialFacade.ResetChallenge();
                if (ChallengeErrorAction != null)
                {
                    ChallengeErrorAction(args.errorCode, args.errorMessage);
                }
            }
        }

        private void ChallengeAcceptedByFriendHandler(string opponentUsername)
        {
            if (ChooseClassForChallengeAction != null)
            {
                ChooseClassForChallengeAction();
            }
        }

        private void MarkAsReadyForChallengeResponse(NodeProfileEventArgs args)
        {
            if (_socialFacade == null || _socialFacade.CurrentDuelInfo == null)
            {
                return;
            }

            // Success does nothing here; the match starts only when the duelReady notification
            // arrives.
            if (!args.success)
            {
                Debug.LogError("An error occured while marking as ready for the challenge.");
                _socialFacade.ResetChallenge();
                if (ChallengeErrorAction != null)
                {
                    ChallengeErrorAction(args.errorCode, args.errorMessage);
                }
            }
        }

        private void ChallengeReadyHandler(DuelReadyNotification notification)
        {
            if (_socialFacade == null || _socialFacade.CurrentDuelInfo == null)
            {
                return;
            }

            string opponentUserName;
            CharacterClassType opponentClass;
            string opponentDeckId;
            int opponentRank = 0;
            // These defaults stay unless the opponent is found in the friend list.
            int opponentPosition = 999999999;

            Debug.Log("CHALLENGE READY MAGGLE");

            // Fills the shared default session with both player ids and decks, the referee and the
            // storage key before announcing game init.
            NodeSession session = NodeSessionManager.Default;
            session.CurrentPlayerId = _socialFacade.CurrentProfileId;
            session.PlayerIdA = notification.info.emitterId;
            session.PlayerIdB = notification.info.receiverId;
            session.RefereeId = notification.info.refereeId;
            session.StorageKey = notification.info.storageKey;
            session.PlayerDeckIdA = notification.info.emitterDeckId;
            session.PlayerDeckIdB = notification.info.receiverDeckId;
            session.OpponentType = "player";
            session.NotifyGameInit();

            //Create network protocol
            NetworkGatewayManager.CreateDefaultGateway();
            ((NodeNetworkGateway)NetworkGatewayManager.Default).PlayerToken = _socialFacade.CurrentPlayerToken;

            Menu.SetGameMode(GameMode.FriendDuel);
            Menu.OpponentType = "player";
            Menu.InitializeGameBasedOnExecMode();

            // The opponent is whichever side the local profile is not: if the local id equals
            // receiverId, the name, class and deck come from the emitter fields; if it matches
            // neither, placeholders are used.
            if (_socialFacade.CurrentProfileId == notification.info.emitterId)
            {
                opponentUserName = notification.info.receiverName;
                opponentClass = notification.info.receiverClass;
                opponentDeckId = notification.info.receiverDeckId;
            }
            else if (_socialFacade.CurrentProfileId == notification.info.receiverId)
            {
                opponentUserName = notification.info.emitterName;
                opponentClass = notification.info.emitterClass;
                opponentDeckId = notification.info.emitterDeckId;
            }
            else
            {
                opponentUserName = "unknown";
                opponentDeckId = "unknown";
                opponentClass = CharacterClassType.None;
            }

            // Rank and position come from the friend list entry, converted with Convert.ToInt32.
            Friend friend = _socialFacade.FindFriend(session.OpponentPlayerId);
            if (friend != null)
            {
                opponentRank = Convert.ToInt32(friend.rank);
                opponentPosition = Convert.ToInt32(friend.position);
            }

            MatchInfo matchInfo = new MatchInfo
            {
                LocalPlayerName = Menu.ClientProfileSession.Username,
                LocalPlayerCharacterClass = DeckManager.Default.LocalPlayerDeck.Class,
                OpponentName = opponentUserName,
                OpponentCharacterClass = opponentClass,
                OpponentDeckId = opponentDeckId,
                OpponentType = "player",
                OpponentRank = opponentRank,
                OpponentPosition = opponentPosition,
                IsTutorial = false
            };

            if (ChallengeReadyAction != null)
            {
                ChallengeReadyAction(matchInfo);
            }
        }

        private void DeclineChallengeResponse(NodeProfileEventArgs args)
        {
            if (_socialFacade == null || _socialFacade.CurrentDuelInfo == null)
            {
                return;
            }

            if (!args.success)
            {
                Debug.LogError("An error occured while declining the challenge.");
                _socialFacade.ResetChallenge();
                if (ChallengeErrorAction != null)
                {
                    ChallengeErrorAction(args.errorCode, args.errorMessage);
                }
            }
        }

        private void ChallengeDeclinedByFriendHandler(string opponentUsername)
        {
            if (ChallengeDeclinedByFriendAction != null)
            {
                ChallengeDeclinedByFriendAction(opponentUsername);
            }
        }

        private void ChallengeCancelledByFriendHandler(string opponentUsername)
        {
            if (ChallengeCancelledByFriendAction != null)
            {
                ChallengeCancelledByFriendAction(opponentUsername);
            }
        }

        private void CancelChallengeResponse(NodeProfileEventArgs args)
        {
            if (_socialFacade == null || _socialFacade.CurrentDuelInfo == null)
            {
                return;
            }

            if (!args.success)
            {
                Debug.LogError("An error occured while canceling the challenge request.");
                _socialFacade.ResetChallenge();
                if (ChallengeErrorAction != null)
                {
                    ChallengeErrorAction(args.errorCode, args.errorMessage);
                }
            }
        }
        #endregion

        #region Public access

        /// <summary>
        /// Only changes the name shown on the overview panel.
        /// </summary>
        public void ChangeLocalGamertag(string gamertag)
        {
            _friendOverviewPanel.SetGamertag(gamertag);
        }


        /// <summary>
        /// Sends the removal requested earlier through RemoveFriendAction;
        /// RemoveFriendHandlerResponse returns to the overview if no friends are left.
        /// </summary>
        public void RemoveFriend(string friendId)
        {
            _socialFacade.RemoveFriend(friendId, RemoveFriendHandlerResponse);
        }

        public void AcceptChallenge()
        {
            _socialFacade.AcceptChallenge(AcceptChallengeResponse);
        }

        /// <summary>
        /// The facade call gets the player's name, class and deck id; only a failed response is
        /// handled here.
        /// </summary>
        public void MarkAsReadyForChallenge(string playerName, string playerClass, string deckId)
        {
            _socialFacade.MarkAsReadyForChallenge(playerName, playerClass, deckId, MarkAsReadyForChallengeResponse);
        }

        /// <summary>
        /// Sends the same cancel request as CancelChallenge, with the same response handler.
        /// </summary>
        public void LeaveReadyChallenge()
        {
            _socialFacade.CancelChallenge(CancelChallengeResponse);
        }

        public void DeclineChallenge()
        {
            _socialFacade.DeclineChallenge(DeclineChallengeResponse);
        }

        public void CancelChallenge()
        {
            _socialFacade.CancelChallenge(CancelChallengeResponse);
        }

        /// <summary>
        /// Null-checked, unlike the other challenge calls, so it can be called after Clear.
        /// </summary>
        public void ResetChallenge()
        {
            if (_socialFacade != null)
            {
                _socialFacade.ResetChallenge();
            }
        }

        public void LoginToFacebook()
        {
            // A second call while a connect is pending is ignored; the flag is cleared only in
            // FacebookConnectionCallback.
            if (_isConnectingToFacebook)
            {
                return;
            }

            _isConnectingToFacebook = true;
            _socialFacade.ConnectToFacebook(FacebookConnectionCallback);
        }

        public void UnlinkFacebook()
        {
            // Unlike LoginToFacebook, this has no pending-request guard.
            _socialFacade.DeassociateFacebook();
        }
        #endregion
    }
}
