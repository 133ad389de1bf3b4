/*
 * Shared base for the social screens. It owns a scroll list, creates FriendEntry rows from a
 * prefab and title rows from a hidden template text, and records every added element so the next
 * Refresh can destroy them. Subclasses override Refresh, call the base first to clear the list,
 * then add titles and rows in display order. SetFriendEntryPrefab must be called before any row is
 * created, and Awake must have run before Refresh.
 */
using Assets.Scripts.Mono.Common;
using Assets.Scripts.NetworkClasses;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Social
{
    public abstract class SocialPanel : UIBase
    {
        //**********************************************************************

        [SerializeField]
        private Button _backButton;
        [SerializeField]
        private ScrollRect _scrollRect;
        /// <summary>
        /// Template for section titles; it is hidden in Awake and cloned for each title.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _titleWitness;

        protected FriendEntry _friendEntryPrefab;

        public Button BackButton { get { return _backButton; } }

        //**********************************************************************

        private List<GameObject> _scrollableElements;

        public void SetFriendEntryPrefab(FriendEntry prefab)
        {
            _friendEntryPrefab = prefab;
        }

        private void Awake()
        {
            _titleWitness.gameObject.SetActive(false);
            _scrollableElements = new List<GameObject>();
        }

        public virtual void Refresh(SocialFacade facade)
        {
            ClearScrollRectContent();
        }

        protected FriendEntry CreateFriendEntryYesNo(Friend friend)
        {
            var invitation = CreateFriendEntryInternal(friend);
            invitation.ShowYesNoButtons();
            return invitation;
        }

        protected FriendEntry CreateFriendEntryFightChat(Friend friend)
        {
            var friendEntry = CreateFriendEntryInternal(friend);
            friendEntry.ShowFightChatButtons();
            return friendEntry;
        }

        protected FriendEntry CreateFriendEntryCancel(Friend friend)
        {
            var friendEntry = CreateFriendEntryInternal(friend);
            friendEntry.ShowCancelButton();
            return friendEntry;
        }

        protected void CreateFriendEntryFacebook(Friend friend)
        {
            var friendEntry = CreateFriendEntryInternal(friend);
            friendEntry.ShowFacebookButton();
        }

        /// <summary>
        /// A null friend is logged and yields null instead of a row, so callers that subscribe to
        /// the returned entry need a non-null friend.
        /// </summary>
        private FriendEntry CreateFriendEntryInternal(Friend friend)
        {
            if (friend == null)
            {
                Debug.LogErrorFormat("{0} - Attempts to create a friend entry from a null friend", GetType().Name);
                return null;
            }

            var friendEntry = Instantiate(_friendEntryPrefab);
            friendEntry.Init(friend);
            AddElementToScrollRect(friendEntry.transform);

            return friendEntry;
        }

        protected void AddElementToScrollRect(Transform element)
        {
            // SetParent keeps the world transform by default, which can change the local scale
            // under the content; resetting the scale keeps rows at their prefab size.
            element.SetParent(_scrollRect.content.transform);
            element.transform.localScale = Vector3.one;
            _scrollableElements.Add(element.gameObject);
        }

        protected void AddTitleToScrollRect(string title)
        {
            var titleElement = Instantiate(_titleWitness);
            titleElement.gameObject.SetActive(true);
            titleElement.text = title;

            AddElementToScrollRect(titleElement.transform);
        }

        private void ClearScrollRectContent()
        {
            // Removes from the front until the list is empty. Each destroyed object is also
            // dropped from the list, so repeated Refresh calls never destroy the same element
            // twice.
            while (_scrollableElements.Count > 0)
            {
                Destroy(_scrollableElements[0]);
                _scrollableElements.RemoveAt(0);
            }
        }
    }
}
