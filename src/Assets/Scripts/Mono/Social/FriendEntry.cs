/*
 * One row of a friends list. Init stores a Friend and fills in the name text and the rank widget.
 * A single Show* call then picks which buttons the row displays, and because each Show* method
 * first hides every button and the Facebook icon, the last call wins. A button click plays the UI
 * sound and invokes the matching public callback with the stored friend, so the owning panel
 * decides what the action means. Listeners are attached in OnEnable and detached in OnDisable.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.Mono.Social
{
    public class FriendEntry : MonoBehaviour
    {
        //**********************************************************************

        [SerializeField]
        private TMPro.TextMeshProUGUI _friendNameText;

        [SerializeField]
        private RankWidget _rankWidget;

        [SerializeField]
        private Button _fightButton;

        [SerializeField]
        private Button _chatButton;

        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Button _noButton;

        [SerializeField]
        private Button _yesButton;

        [SerializeField]
        private GameObject _facebookIcon;

        //**********************************************************************

        public UnityAction<Friend> FightAction { get; set; }
        /// <summary>
        /// These callbacks are plain delegates, so panels attach with +=, which also works while a
        /// callback is still null. Each one is invoked with the friend passed to Init. If a
        /// callback is null, a click only plays the sound.
        /// </summary>
        public UnityAction<Friend> ChatAction { get; set; }
        public UnityAction<Friend> CancelAction { get; set; }
        public UnityAction<Friend> YesAction { get; set; }
        public UnityAction<Friend> NoAction { get; set; }

        //**********************************************************************

        private Friend _friend;

        /// <summary>
        /// Paired with OnDisable so each enable adds exactly one listener per button; disabling and
        /// re-enabling the row never makes a click fire twice.
        /// </summary>
        private void OnEnable()
        {
            _fightButton.onClick.AddListener(FightButtonHandler);
            _chatButton.onClick.AddListener(ChatButtonHandler);
            _cancelButton.onClick.AddListener(CancelButtonHandler);
            _noButton.onClick.AddListener(NoButtonHandler);
            _yesButton.onClick.AddListener(YesButtonHandler);
        }

        private void OnDisable()
        {
            _fightButton.onClick.RemoveListener(FightButtonHandler);
            _chatButton.onClick.RemoveListener(ChatButtonHandler);
            _cancelButton.onClick.RemoveListener(CancelButtonHandler);
            _noButton.onClick.RemoveListener(NoButtonHandler);
            _yesButton.onClick.RemoveListener(YesButtonHandler);
        }

        /// <summary>
        /// Must be called before any Show* method, because ShowFightChatButtons and the click
        /// handlers read the stored friend.
        /// </summary>
        public void Init(Friend friend)
        {
            _friend = friend;

            var formattedFriendName = _friend.username;

            // Online and Offline show the bare username; any other status has its enum name
            // appended in parentheses, e.g. username "sam" with status X becomes "sam(X)".
            if (_friend.status != UserStatus.Online && _friend.status != UserStatus.Offline)
            {
                formattedFriendName += string.Format("({0})", _friend.status.ToString());
            }

            _friendNameText.text = formattedFriendName;

            // These defaults decide the fallback. If the rank string fails to parse, rank stays -1
            // and the widget is hidden. If rank parses but position does not, rank keeps its
            // parsed value, position stays 999999999, and the widget is still shown with that
            // position.
            int rank = -1;
            int position = 999999999;

            try
            {
                rank = int.Parse(friend.rank);
                position = int.Parse(friend.position);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to parse rank or position: " + friend.rank + " ; " + friend.position + " because: " + e.Message);
                
            }

            // A rank that parses to -1 is treated the same as a failed parse and hides the widget.
            if (rank != -1)
            {
                _rankWidget.InitWithoutStars(rank, position);
            }
            else
            {
                _rankWidget.gameObject.SetActive(false);
            }
        }

        public void ShowYesNoButtons()
        {
            HideAllButtons();
            _yesButton.gameObject.SetActive(true);
            _noButton.gameObject.SetActive(true);
        }

        public void ShowFightChatButtons()
        {
            HideAllButtons();
            _fightButton.gameObject.SetActive(true);
            // Only the fight button is activated. For any status other than Online it is made
            // non-interactable, and Offline also makes the chat button non-interactable.
            if (_friend.status != UserStatus.Online)
            {
                _fightButton.interactable = false;

                if (_friend.status == UserStatus.Offline)
                    _chatButton.interactable = false;
            }
        }

        public void ShowCancelButton()
        {
            HideAllButtons();
            _cancelButton.gameObject.SetActive(true);
        }

        public void ShowFacebookButton()
        {
            HideAllButtons();
            _facebookIcon.SetActive(true);
        }

        /// <summary>
        /// Resets the row to show nothing; every Show* method starts here so the button sets of
        /// different states never mix.
        /// </summary>
        private void HideAllButtons()
        {
            _fightButton.gameObject.SetActive(false);
            _chatButton.gameObject.SetActive(false);
            _noButton.gameObject.SetActive(false);
            _yesButton.gameObject.SetActive(false);
            _cancelButton.gameObject.SetActive(false);
            _facebookIcon.SetActive(false);
        }

        //**********************************************************************

        private void FightButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (FightAction != null)
                FightAction(_friend);
        }

        private void ChatButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (ChatAction != null)
                ChatAction(_friend);
        }

        private void CancelButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (CancelAction != null)
                CancelAction(_friend);
        }

        private void YesButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (YesAction != null)
                YesAction(_friend);
        }

        private void NoButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (NoAction != null)
                NoAction(_friend);
        }
    }
}
