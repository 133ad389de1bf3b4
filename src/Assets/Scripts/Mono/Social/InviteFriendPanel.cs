/*
 * Screen for sending friend requests. The send button becomes usable only when the typed gamertag
 * passes the field's validity check, and clicking it hands the field text to
 * SendFriendInviteAction. Refresh lists requests already sent, each with a cancel button that
 * forwards the friend's id. Listeners are added in Show and removed in Hide, so the two must be
 * called in pairs.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Social
{
    public class InviteFriendPanel : SocialPanel
    {
        [SerializeField]
        private InputField _friendGamertagField;

        [SerializeField]
        private Button _sendButton;

        #region Actions
        public UnityAction<string> SendFriendInviteAction { get; set; }

        public UnityAction<string> CancelInviteAction { get; set; }

        #endregion

        public string GamertagInput { get { return _friendGamertagField.text; } }

        public override void Show()
        {
            base.Show();
            _sendButton.onClick.AddListener(SendButtonHandler);
            _sendButton.interactable = false;
            // The field is cleared before the change listener is attached, so clearing does not
            // run the check, and the send button stays disabled until the user types.
            _friendGamertagField.text = string.Empty;
            _friendGamertagField.onValueChange.AddListener(FriendNameInputChanged);
        }

        public override void Hide()
        {
            base.Hide();
            _sendButton.onClick.RemoveListener(SendButtonHandler);
            _friendGamertagField.onValueChange.RemoveListener(FriendNameInputChanged);
        }

        public override void Refresh(SocialFacade facade)
        {
            base.Refresh(facade); // Remove existing friend entries

            var sentInvites = facade.SentFriendInvites;

            if (sentInvites.Count == 0)
                return; // No invites to display
            // There are pending invitations to display
            AddTitleToScrollRect(Strings.Get(StringID.SOCIAL_DESC_PENDING_REQUESTS));
            // Each row shows the invited friend taken from a sent invite, with its cancel callback
            // routed to CancelInviteAction.
            for (var i = 0; i < sentInvites.Count; ++i)
            {
                var friend = sentInvites[i].friend;
                var invitation = CreateFriendEntryCancel(friend);
                invitation.CancelAction += CancelInviteHandler;
            }
        }

        /// <summary>
        /// Locks or unlocks the field and the send button together. While the field is
        /// interactable, the next edit recomputes the send button's state on its own.
        /// </summary>
        public void SetInviteFriendPanelInteractable(bool on)
        {
            _sendButton.interactable = on;
            _friendGamertagField.interactable = on;
        }

        #region Local handlers

        private void SendButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (SendFriendInviteAction != null)
            {
                SendFriendInviteAction(_friendGamertagField.text);
            }
        }

        private void CancelInviteHandler(Friend friend)
        {
            if (CancelInviteAction != null)
                CancelInviteAction(friend.id);
        }

        private void FriendNameInputChanged(string input)
        {
            // Recomputed on every edit from the field's CheckInputValidity with 3 and 15, reading
            // the field's current text.
            _sendButton.interactable = _friendGamertagField.CheckInputValidity(3, 15);
        }
        #endregion
    }
}
