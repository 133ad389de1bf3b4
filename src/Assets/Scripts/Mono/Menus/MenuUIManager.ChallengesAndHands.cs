/*
 * Holds the menu manager's callbacks for the friend-challenge flow, the tutorial pointing hands, a
 * single reusable tutorial text box, and assorted startup popups such as nickname choice, elite
 * rank, special offers and the review reminder. A friend duel moves from the challenge popup to
 * class selection, then to a waiting text box, and ends either at the versus screen or back at the
 * main menu. Only one text box exists at a time, in `_textBox`; it is rebuilt whenever the
 * requested size or parent changes. Queued texts are shown one by one: when one text finishes
 * typing, the next touch shows the next text, and after the last one `_queuedTextsTreatedAction`
 * runs once. Each hand is created lazily, cached in a field, and rebuilt after it is destroyed.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.Popups;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.Mono.Tutorial;
using Assets.Scripts.NetworkClasses;
using System.Collections;
using System.Collections.Generic;
using TouchScript;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
	public partial class MenuUIManager : MenuManagerBase
	{
        #region Popups loading handlers

        /// <summary>
        /// Any open challenge popup is revoked first, then an alert naming the friend replaces it
        /// in `_challengingPopup`. That way `RevokeChallengePopup` can still close it. Pressing OK
        /// clears the text box and returns to the main menu.
        /// </summary>
        private void SocialChallengeCancelledHandler(string friendName)
        {
            RevokeChallengePopup();
            _challengingPopup = GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), Strings.GetFormat(StringID.MESSAGE_DESC_CHALLENGE_CANCELLED, friendName), EPopupType.Alert);
            _challengingPopup.SetDismissAction(SocialChallengeCancelledAcknowledgeHandler, Strings.Get(StringID.GENERAL_BTN_OK));
        }

        private void SocialChallengeAwaitingFriendHandler(string friendName)
        {
            // The small text box at the top right is parented under `ModuleHelper`. No typing-end
            // handler is set, so it stays until something destroys it.
            ShowTextBoxAt(Strings.GetFormat(StringID.PLAY_FRIEND_MATCH_MSG_FRIEND_READY, friendName), ScreenPosition.TopRight, null);
        }

        private void SocialChallengeCancelledAcknowledgeHandler()
        {
            DestroyTextbox();
            BackToMainMenu();
        }

        private void SocialAcceptChallengeHandler()
        {
            _socialUi.AcceptChallenge();
        }

        private void SocialDeclineChallengeHandler()
        {
            _socialUi.DeclineChallenge();
        }

        private void SocialChooseClassForChallengeHandler()
        {
            // The challenge popup and the social panel are closed before the state changes, so the
            // class screen is what remains. Confirming a deck marks the player ready, and Back
            // leaves the challenge.
            RevokeChallengePopup();
            _socialUi.Close();
            SetState(EMenuState.PlayModeSelection);
            ShowChooseClassScreen(Strings.Get(StringID.GAMEMODE_FRIEND_DUEL), ExecMode.Multiplayer, GameMode.FriendDuel, SocialMarkAsReadyForChallengeHandler);
            // The ranked PvP zone of the class info body is hidden while choosing a class for a
            // friend duel.
            _classInfoBody.ActivateRankedPvpZone(false);
            SetBackAction(SocialLeaveChallengeHandler);
        }

        private void SocialLeaveChallengeHandler()
        {
            // The social layer is told to leave the ready state before the menu returns to the
            // main screen and the waiting text box is removed.
            _socialUi.LeaveReadyChallenge();
            BackToMainMenu();
            DestroyTextbox();
        }

        private void SocialMarkAsReadyForChallengeHandler()
        {
            // The deck from the active selector becomes the local player deck first, so the class
            // and id read below describe that deck and not the one selected before.
            DeckManager.Default.SetSelectedDeck(_classSelectorColumn.GetActiveDeckSelector().SelectedDeck);
            string username = Menu.ClientProfileSession.Username;
            string c = DeckManager.Default.LocalPlayerDeck.Class.ToString();
            string deckId = DeckManager.Default.LocalPlayerDeck.Id.ToString();
            _socialUi.MarkAsReadyForChallenge(username, c, deckId);
            // The waiting message names the chosen class string `c`, shown in the big global box.
            ShowGlobalTextBox(Strings.GetFormat(StringID.PLAY_FRIEND_MATCH_MSG_WAITING_FOR_FRIEND, c), null);
        }

        private void SocialChallengeErrorHandler(int code, string message)
        {
            Debug.LogError("Error in social challenges: " + message);
            // Only the pre-maintenance code gets its own message, and every other code shows the
            // generic error. Both paths then clear the text box and return to the main menu.
            if (code == (int)NOSEC.PREMAINTENANCE) //maintenance mode
            {
                GenericPopup.OpenPopupError(Strings.Get(StringID.MESSAGE_WARNING_DESC_MAITENANCE_MODE));
            }
            else
            {
                GenericPopup.OpenPopupError(Strings.Get(StringID.MESSAGE_DESC_ERROR));
            }
            DestroyTextbox();
            BackToMainMenu();
        }

        private void SocialPlayChallengeHandler(MatchInfo matchInfo)
        {
            // The waiting text box is removed, then the opponent's deck id and type are stored on
            // `Menu` before the versus screen is displayed.
            DestroyTextbox();
            InitVersus(matchInfo);
            Menu.OpponentDeckId = matchInfo.OpponentDeckId;
            Menu.OpponentType = matchInfo.OpponentType;

            DisplayVersusScreen(true);
        }

        private void FacebookConnectionChangedStateHandler(bool facebookConnected)
        {
            _settingsBody.SetFacebookConnect(facebookConnected);
        }

        #endregion Popups loading handlers

        #region Migration handlers

        private void RegularMigrationRequestedHandler()
        {
            // The false argument selects the migration panel without Facebook; the handler below
            // passes true.
            GoToMigrationPanel(false);
        }

        private void MigrationWithFacebookRequestedHandler()
        {
            Debug.Log("FB_MIGRATION_TEST [4] MigrationWithFacebookRequestedHandler");
            GoToMigrationPanel(true);
        }

        #endregion Migration handlers

        #region Hands

        private void ShowPressingHandOnButton(Button btn)
        {
            // The one cached hand is reused, and it is created on first use.
            PressingHand h = GetPressingHand();
            h.StartPress(btn, Vector3.zero);
        }

        private PressingHand GetPressingHand()
        {
            // A Unity object destroyed elsewhere compares equal to null, so a destroyed hand is
            // instantiated again here.
            if (_pressingHand == null)
            {
                _pressingHand = InstantiateHand(_pressingHandPrefab);
            }
            return _pressingHand;
        }

        private void DestroyPressingHand()
        {
            if (_pressingHand != null)
            {
                Destroy(_pressingHand.gameObject);
            }
            // The field is cleared even when it was already null, so the next `GetPressingHand`
            // call builds a fresh instance.
            _pressingHand = null;
        }

        private void ShowMovingHand(Vector3 from, Vector3 to)
        {
            MovingHand h = GetMovingHand();
            h.StartMove(from, to);
        }

        private MovingHand GetMovingHand()
        {
            if (_movingHand == null)
            {
                _movingHand = InstantiateHand(_movingHandPrefab);
            }
            return _movingHand;
        }

        private void DestroyMovingHand()
        {
            if (_movingHand != null)
            {
                Destroy(_movingHand.gameObject);
            }
            _movingHand = null;
        }

        private T InstantiateHand<T>(T prefab) where T : HandBase
        {
            // The new hand is parented under `ModuleHelper` and has `Stop` called on it before it
            // is returned. Callers then start a press or a move on it.
            T hand = Instantiate(prefab);
            hand.transform.SetParentAsOrigin(_menuSkeleton.ModuleHelper);
            hand.Stop();
            return hand;
        }

        #endregion Hands

        #region TutorialTextBox

        private TutorialTextBox ShowGlobalTextBox(string txt, UnityAction endTypingHandler)
        {
            // The big box is used, with no screen position and the default parent.
            return ShowTextBox(txt, _menuSkeleton.ModuleHelper, endTypingHandler, false);
        }

        private void QueueTextToDisplay(UnityAction handler, params QueuedTextBoxArgs[] queuedTexts)
        {
            // A null or empty argument does nothing: the handler is not stored and will not run.
            // Otherwise the handler replaces any earlier one, the texts are appended, and the
            // oldest queued text is shown at once.
            if (queuedTexts != null && queuedTexts.Length > 0)
            {
                _queuedTextsTreatedAction = handler;
                for (int i = 0; i < queuedTexts.Length; i++)
                {
                    _queuedTexts.Add(queuedTexts[i]);
                }
                NextQueuedText();
            }
        }

        #region Queued Texts

        /// <summary>
        /// With text only, the box is big and global. Adding a screen position makes it small and
        /// placed at that position. Adding a parent overrides `ModuleHelper`, and a null parent
        /// falls back to it in `NextQueuedText`.
        /// </summary>
        private class QueuedTextBoxArgs
        {
            public QueuedTextBoxArgs(string txt)
            {
                Text = txt;
                Small = false;
                OverridenParent = null;
            }

            public QueuedTextBoxArgs(string txt, ScreenPosition screenPos)
                : this(txt)
            {
                ScreenPos = screenPos;
                Small = true;
            }

            public QueuedTextBoxArgs(string txt, ScreenPosition screenPos, Transform overridenParent)
                : this(txt, screenPos)
            {
                OverridenParent = overridenParent;
            }

            public string Text { get; private set; }
            public ScreenPosition ScreenPos { get; private set; }
            public bool Small { get; private set; }
            public Transform OverridenParent { get; private set; }
        }

        #endregion Queued Texts

        private TutorialTextBox ShowTextBoxAt(string txt, ScreenPosition screenPosition, UnityAction endTypingHandler)
        {
            return ShowTextBoxAt(txt, screenPosition, _menuSkeleton.ModuleHelper, endTypingHandler);
        }

        private TutorialTextBox ShowTextBoxAt(string txt, ScreenPosition screenPosition, Transform parent, UnityAction endTypingHandler)
        {
            // The box is always small here, and its screen position is applied after the text is
            // written.
            var tb = ShowTextBox(txt, parent, endTypingHandler, true);
            tb.SetScreenPosition(screenPosition);

            return tb;
        }

        private TutorialTextBox ShowTextBox(string txt, Transform parent, UnityAction endTypingHandler, bool small)
        {
            // `GetTextBox` may destroy and recreate the box when the size or parent differs. The
            // next-step arrow starts hidden, and a null handler leaves the box's current
            // typing-end handler as it is.
            var tb = GetTextBox(small, parent);
            tb.WriteText(txt);
            tb.SetShowNextStepArrow(false);
            if (endTypingHandler != null)
            {
                tb.SetTypingEndedHandler(endTypingHandler);
            }

            return tb;
        }

        private void NextQueuedText()
        {
            // The queue must not be empty, or the list indexer throws. The only callers are
            // `QueueTextToDisplay` right after it adds items, and the touch handler that is armed
            // only while texts remain.
            var nextTextArgs = _queuedTexts[0];
            _queuedTexts.RemoveAt(0);
            UnityAction handler;
            // Example: with three texts queued, the first two get `NextQueuedTextOnNextInput` as
            // their typing-end handler. The third sees a count of 0 after removal and gets
            // `LastQueuedTextDisplayed`.
            if (_queuedTexts.Count > 0)
            {
                handler = NextQueuedTextOnNextInput;
            }
            else
            {
                handler = LastQueuedTextDisplayed;
            }

            Transform parentTransform = nextTextArgs.OverridenParent ?? _menuSkeleton.ModuleHelper;
            TutorialTextBox tb = nextTextArgs.Small ? ShowTextBoxAt(nextTextArgs.Text, nextTextArgs.ScreenPos, parentTransform, handler) : ShowGlobalTextBox(nextTextArgs.Text, handler);
            // The arrow is shown only when at least one more text waits, which signals that a tap
            // will advance.
            if (_queuedTexts.Count > 0)
            {
                tb.SetShowNextStepArrow(true);
            }
        }

        private void LastQueuedTextDisplayed()
        {
            // The action is cleared after it runs, so one queue completes it exactly once.
            _queuedTextsTreatedAction?.Invoke();
            _queuedTextsTreatedAction = null;
        }

        /// <summary>
        /// Get or instantiate _textBox
        /// </summary>
        private TutorialTextBox GetTextBox(bool small, Transform parent)
        {
            // The touch subscription that skips typing is added only when the box is created.
            // `DestroyTextbox` removes it, so each live box has exactly one subscription.
            if (_textBox == null)
            {
                _textBox = Instantiate(SelectTextBoxPrefab(small));
                _textBox.transform.SetParentAsOrigin(parent);
                CanvasScaler cs = _menuSkeleton.gameObject.GetBestCanvasScaler();
                // The box is sized against the reference resolution of the skeleton's canvas
                // scaler.
                _textBox.InitRectTransform(cs.referenceResolution.x, cs.referenceResolution.y);
                _textBox.HideTextBox();
                TouchManager.Instance.TouchesBegan += TextBoxTouchesBeganHandler;
            }
            else if (!DoesSelectedTextBoxMatch(small, parent))
            {
                DestroyTextbox();
                return GetTextBox(small, parent);
            }

            return _textBox;
        }

        private TutorialTextBox SelectTextBoxPrefab(bool small)
        {
            // The chosen prefab is remembered so `DoesSelectedTextBoxMatch` can tell later which
            // size the live box has.
            _selectedTextBoxPrefab = small ? GetTextBoxSmallPrefab() : GetTextBoxBigPrefab();
            return _selectedTextBoxPrefab;
        }

        private TutorialTextBox GetTextBoxSmallPrefab()
        {
            if (_smallTextBoxPrefab == null)
            {
                _smallTextBoxPrefab = AssetLoadingUtilities.LoadMenuPrefab<TutorialTextBox>(EMenuPrefab.TutorialMenuTextBoxSmall);
            }
            return _smallTextBoxPrefab;
        }

        private TutorialTextBox GetTextBoxBigPrefab()
        {
            if (_textBoxPrefab == null)
            {
                _textBoxPrefab = AssetLoadingUtilities.LoadMenuPrefab<TutorialTextBox>(EMenuPrefab.TutorialMenuTextBox);
            }
            return _textBoxPrefab;
        }

        private bool DoesSelectedTextBoxMatch(bool small, Transform parent)
        {
            if (_selectedTextBoxPrefab == null)
            {
                return false;
            }
            // Example: the live box is small under `ModuleHelper` and a big box is requested.
            // Small is false but the prefabs match, so this returns false and the box is
            // recreated.
            return small == (_selectedTextBoxPrefab == _smallTextBoxPrefab) && _textBox.transform.parent == parent;
        }

        private void DestroyTextbox()
        {
            if (_textBox != null)
            {
                // `DestroyImmediate` removes the old box at once, before a replacement may be
                // instantiated in the same call, and then the skip handler is detached.
                DestroyImmediate(_textBox.gameObject);
                TouchManager.Instance.TouchesBegan -= TextBoxTouchesBeganHandler;
            }
            _textBox = null;
            // Clearing the prefab as well makes the next match check fail until a new box is
            // created.
            _selectedTextBoxPrefab = null;
        }

        private void CloseTextBoxOnNextInput()
        {
            if (_textBox != null)
            {
                // Nothing is armed when no box exists. The handler removes itself on the first
                // touch, so it closes one box.
                TouchManager.Instance.TouchesBegan += CloseTextBoxHandler;
            }
        }

        private void NextQueuedTextOnNextInput()
        {
            if (_textBox != null)
            {
                // This is armed only after a text finishes typing. Its handler unsubscribes after
                // one touch, so each tap advances exactly one step.
                TouchManager.Instance.TouchesBegan += NextQueuedTextHandler;
            }
        }

        private void TextBoxTouchesBeganHandler(object sender, TouchEventArgs e)
        {
            // A tap during typing reveals the full text, and taps after typing do nothing here.
            if (_textBox != null && _textBox.IsTyping)
            {
                _textBox.SkipText();
            }
        }

        private void CloseTextBoxHandler(object sender, TouchEventArgs e)
        {
            DestroyTextbox();
            TouchManager.Instance.TouchesBegan -= CloseTextBoxHandler;
        }

        private void NextQueuedTextHandler(object sender, TouchEventArgs e)
        {
            // The next text is shown before this handler detaches, so a tap never advances past
            // more than one text.
            NextQueuedText();
            TouchManager.Instance.TouchesBegan -= NextQueuedTextHandler;
        }

        #endregion TutorialTextBox

        private void LoadGameConfig()
        {
            // A missing service, or one of another type, yields null through `as`, and then no
            // config is requested. The completion handler is subscribed before the request is
            // sent.
            GameConfigService script = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.GAMECFG) as GameConfigService;
            if(script != null)
            {
                script.RetrieveGameConfigCompleted += GameConfigRetrievedHandler;
                script.RetrieveGameConfig();
            }
        }

        private void LoadSeasonInfo()
        {
			// Same lookup pattern for season info: the handler is attached first, and nothing
			// happens if the service is absent.
			SeasonService service = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.SEASON) as SeasonService;
            if(service != null)
            {
                service.GetCurrentSeasonInfosCompleted += SeasonInfoLoadedHandler;
                service.GetCurrentSeasonInfos();
            }
        }

        private void DisplayChooseFirstNicknamePopup()
        {
            DisplayNicknameChoicePopup(ChooseFirstNicknameValidationButtonHandler);
            // The first-nickname popup cannot be closed, so a name must be confirmed. The change
            // popup below is closable and prefilled with the current username.
            _promptTextPopup.ActivateCloseButton(false);
        }

        private void DisplayChangeNicknamePopup()
        {
            DisplayNicknameChoicePopup(ChangeNicknameValidationButtonHandler);
            _promptTextPopup.ActivateCloseButton(true);
            _promptTextPopup.SetEntry(Menu.ClientProfileSession.Username);
        }

        private void DisplayNicknameChoicePopup(UnityAction callback)
        {
            _promptTextPopup.Display(Strings.Get(StringID.LOGIN_FIELD_NICKNAME), Strings.Get(StringID.LOGIN_DESC_NICKNAME), 15);
            _promptTextPopup.SetConfirmAction(callback);
        }

        private void ShowSimpleCoinsRewardPopup(string title, string txt, int amount, UnityAction callback)
        {
            // A single reward entry carries the given amount, and the callback runs when the
            // module is clicked.
            var rw = new RewardParameters(amount);
            _rewardModule.Display(title, txt, new List<RewardParameters> { rw });
            _rewardModule.SetClickAction(callback);
        }

        private void CheckEliteRankPromos()
        {
            // `PlayerPrefs.GetInt` returns 0 for a missing key, so the elite popup appears only
            // after the flag was set to 1 elsewhere. It is reset at once so the popup shows one
            // time, and promos are skipped on that call.
            if (PlayerPrefs.GetInt("displayEliteRankPopup") == 1)
            {
                PlayerPrefs.SetInt("displayEliteRankPopup", 0);
                _rankPopup.Display(Strings.Get(StringID.MAIN_MENU_TITLE_CONGRATULATIONS), Strings.Get(StringID.MAIN_MENU_DESC_ELITE_RANK), Menu.ClientProfileSession.Rank, 0, Menu.ClientProfileSession.Position);
            }
            else if (GameConfig.getCurrent().showSpecialOfferPopups && GameConfig.getCurrent().enableInAppPurchases && Globals.IsRunningOnMobile())
            {
                DynamicStore dsScript = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS) as DynamicStore;
                if (dsScript != null)
                {
                    List<DynamicStorePromo> views = dsScript.GetAllActivePromos();
                    foreach (DynamicStorePromo view in views)
                    {
                        string key = view.GetKey();
                        // Each active promo whose key still reads 0 is marked as seen and opens
                        // its own popup. With several new promos, several popups open and
                        // `_specialOfferPopup` keeps the last one.
                        if (PlayerPrefs.GetInt(key) == 0)
                        {
                            PlayerPrefs.SetInt(key, 1);
                            _specialOfferPopup = GenericPopup.OpenPopup("Special Offer", view.title, EPopupType.Alert);
                        }
                    }
                }
            }
        }

        private void RevokeInfoPopup()
        {
            if (_infoPopup != null)
            {
                // The field is nulled after `Revoke`, so repeated calls do nothing.
                _infoPopup.Revoke();
                _infoPopup = null;
            }
        }

        private void RevokeChallengePopup()
        {
            if (_challengingPopup != null)
            {
                _challengingPopup.Revoke();
                _challengingPopup = null;
            }
        }

        private void ShowWip(UnityEngine.Events.UnityAction callback)
        {
            // The placeholder body is shown with a "WIP" title, and the callback becomes the Back
            // action.
            SetHeaderTitle("WIP");
            SetBackAction(callback);
            SetBody(_wipBody);
        }

        protected override void ReleaseMemory()
        {
            base.ReleaseMemory();
            // After the base cleanup, graphic asset references under the menu skeleton are removed
            // as well.
            _menuSkeleton.gameObject.RemoveGraphicAssetsReferences(true);
        }

        private IEnumerator CoCheckReviewReminder()
        {
            // When a review is due, the popup appears after a two-second wait. Confirm opens the
            // rating, dismiss stops future asks, and the close button postpones the ask. Otherwise
            // the coroutine yields once and ends.
            if (MsdkHandler.Instance.ShouldAskForReview)
            {
                yield return new WaitForSeconds(2f);
                GenericPopup popup = GenericPopup.OpenPopup(Strings.Get(StringID.REVIEW_REMINDER_TITLE_REVIEW), Strings.Get(StringID.REVIEW_REMINDER_DESC_MSG), EPopupType.Confirm);
                popup.SetConfirmAction(ReviewReminderConfirmButtonHandler, Strings.Get(StringID.REVIEW_REMINDER_BTN_LOVE));
                popup.SetDismissAction(ReviewReminderDismissButtonHandler, Strings.Get(StringID.REVIEW_REMINDER_BTN_WHY));
                popup.ActivateCloseButton(true);
                popup.CloseButton.onClick.AddListener(OnReviewReminderPopupClosed);
            }
            else
            {
                yield return true;
            }
        }

        private void ReviewReminderConfirmButtonHandler()
        {
            MsdkHandler.Instance.ShowRateAndReview();
        }

        private void ReviewReminderDismissButtonHandler()
        {
            MsdkHandler.Instance.StopAskingForReview();
        }

        private void OnReviewReminderPopupClosed()
        {
            MsdkHandler.Instance.AskForReviewLater();
        }
    }
}
