/*
 * Main friends screen. On each Refresh it rebuilds the scroll list from a SocialFacade: first
 * received invitations with yes/no rows, then friends split into online and offline sections, each
 * under a title that includes its count. Row callbacks are turned into the friend's id and
 * forwarded through the public accept, decline and challenge actions, so the owner works with ids
 * rather than Friend objects. The add, remove, Facebook and refer buttons are exposed only through
 * their click events for the owner to subscribe to.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.NetworkClasses;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Social
{
    public class FriendOverviewPanel : SocialPanel
    {
        [SerializeField]
        private Button _addFriendsButton;
        [SerializeField]
        private Button _removeFriendsButton;
        [SerializeField]
        private Button _facebookButton;
        [SerializeField]
        private Button _referFriendButton;
        [SerializeField]
        private TextMeshProUGUI _gamertagText;
        [SerializeField]
        private TextMeshProUGUI _titleSocialConnect;

        #region Actions

        public UnityAction<string> AcceptInviteAction { get; set; }
        public UnityAction<string> DeclineInviteAction { get; set; }
        public UnityAction<string> ChallengeFriendAction { get; set; }

        #endregion

        /// <summary>
        /// Returns the button's own onClick event, so listeners added through this property live on
        /// the button itself.
        /// </summary>
        public Button.ButtonClickedEvent AddFriendsButtonClickedEvent { get { return _addFriendsButton.onClick; } }

        public Button.ButtonClickedEvent RemoveFriendsButtonClickedEvent { get { return _removeFriendsButton.onClick; } }

        public Button.ButtonClickedEvent FacebookButtonClickedEvent { get { return _facebookButton.onClick; } }

        public Button.ButtonClickedEvent ReferFriendButtonClickedEvent { get { return _referFriendButton.onClick; } }

        public void SetGamertag(string gamertag)
        {
            _gamertagText.text = Strings.GetFormat(StringID.SOCIAL_DESC_YOUR_GAMERTAG, gamertag);
        }

        /// <summary>
        /// When connected, the Facebook button and its title are hidden; the refer button is hidden
        /// whatever the flag is.
        /// </summary>
        public void SetConnectedToFacebook(bool connected)
        {
            _facebookButton.gameObject.SetActive(!connected);
            _titleSocialConnect.gameObject.SetActive(!connected);
            _referFriendButton.gameObject.SetActive(false);
        }

        public override void Refresh(SocialFacade facade)
        {
            base.Refresh(facade); // Remove existing friend entries

            // Invitations are added before friends so they appear at the top; the order of these
            // calls is the on-screen order.
            DisplayPendingInvitations(facade.ReceivedFriendInvites);
            DisplayFriends(facade.Friends);

            // Removing is offered only when at least one friend exists.
            _removeFriendsButton.interactable = facade.Friends.Count > 0;
        }

        #region Private display functions

        private void DisplayPendingInvitations(List<FriendInvite> invites)
        {
            if (invites.Count == 0)
                return; // No invites to display
            // There are pending invitations to display
            AddTitleToScrollRect(Strings.GetFormat(StringID.SOCIAL_DESC_PENDING_INVITE, invites.Count.ToString()));
            for (var i = 0; i < invites.Count; ++i)
            {
                // Each row shows the sender of the invite, and its yes/no callbacks go to handlers
                // that forward the sender's id.
                var sender = invites[i].friend;
                var invitation = CreateFriendEntryYesNo(sender);
                invitation.YesAction += AccepteInviteHandler;
                invitation.NoAction += DeclineInviteHandler;
            }
        }

        private void DisplayFriends(List<Friend> friends)
        {
            var onlineFriends = new List<Friend>(friends.Count);
            var offlineFriends = new List<Friend>(friends.Count);

            // Anything other than Offline counts as online here, including statuses that
            // FriendEntry shows in parentheses. E.g. statuses Online, Offline, Online give an
            // online section of 2 and an offline section of 1.
            foreach (var friend in friends)
            {
                if (friend.status == UserStatus.Offline)
                    offlineFriends.Add(friend);
                else
                    onlineFriends.Add(friend);
            }

            DisplayOnlineFriends(onlineFriends);
            DisplayOfflineFriends(offlineFriends);
        }

        private void DisplayOnlineFriends(List<Friend> friends)
        {
            if (friends.Count == 0)
                return;

            AddTitleToScrollRect(Strings.GetFormat(StringID.SOCIAL_DESC_ONLINE_PEOPLE, friends.Count.ToString()));
            for (var i = 0; i < friends.Count; ++i)
            {
                var friendEntry = CreateFriendEntryFightChat(friends[i]);
                friendEntry.FightAction += FightHandler;
                friendEntry.ChatAction += ChatHandler;
            }
        }

        private void DisplayOfflineFriends(List<Friend> friends)
        {
            if (friends.Count == 0)
                return;

            AddTitleToScrollRect(Strings.GetFormat(StringID.SOCIAL_DESC_OFFLINE_PEOPLE, friends.Count.ToString()));
            for (var i = 0; i < friends.Count; ++i)
            {
                // Offline rows still show the fight button, made non-interactable by FriendEntry.
                CreateFriendEntryFightChat(friends[i]);
                // Don't add actions since players are offline
            }
        }

        #endregion

        #region Local handlers

        /// <summary>
        /// Forwards only the id; if AcceptInviteAction is null, the click does nothing beyond the
        /// row's sound.
        /// </summary>
        private void AccepteInviteHandler(Friend friend)
        {
            if (AcceptInviteAction != null)
                AcceptInviteAction(friend.id);
        }

        private void DeclineInviteHandler(Friend friend)
        {
            if (DeclineInviteAction != null)
                DeclineInviteAction(friend.id);
        }

        private void FightHandler(Friend friend)
        {
            if (ChallengeFriendAction != null)
                ChallengeFriendAction(friend.id);
        }

        private void ChatHandler(Friend friend)
        {

        }

        #endregion
    }
}
