/*
 * Lists all friends for removal under a single title, which is added even when there are no
 * friends.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Social
{
    public class RemoveFriendPanel : SocialPanel
    {
        public UnityAction<string> RemoveFriendAction { get; set; }

        public override void Refresh(SocialFacade facade)
        {
            base.Refresh(facade); // Remove existing friend entries
            AddTitleToScrollRect(Strings.Get(StringID.SOCIAL_DESC_DISMISS));

            foreach (var friend in facade.Friends)
            {
                // Do not propose deletion for facebook friends
                if (friend.source != FriendSource.Facebook)
                {
                    // Non-Facebook friends get a cancel button wired to RemoveFriendAction with
                    // the friend's id. Facebook friends fall through to a row that shows only the
                    // Facebook icon and has no action.
                    var friendEntry = CreateFriendEntryCancel(friend);
                    friendEntry.CancelAction += RemoveFriendHandler;
                    continue;
                }

                CreateFriendEntryFacebook(friend);
            }
        }

        #region Local handlers

        private void RemoveFriendHandler(Friend friend)
        {
            if (RemoveFriendAction != null)
                RemoveFriendAction(friend.id);
        }
        #endregion
    }
}
