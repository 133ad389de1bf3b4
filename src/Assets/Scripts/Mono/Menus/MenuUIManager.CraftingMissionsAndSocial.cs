/*
 * Handles the crafting, settings, missions and social parts of the menu within this partial menu
 * manager. For crafting, the card zoom module validates the selected card and then creates or
 * destroys it, calling back into the craft and destroy handlers here. Before each request a
 * processing popup is stored in _infoPopup, and the reply handler revokes it. The settings,
 * credits, notifications and social screens reuse the settings selector column and return to the
 * main menu on back. Entering the missions state wires a collect listener to each mission line,
 * and the profile command reply opens the reward module. Social UI events are subscribed and
 * unsubscribed as one matching set, and challenge popups share _challengingPopup.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Achievments;
using Assets.Scripts.Crafting;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Missions;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.Modules;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus
{
    public partial class MenuUIManager : MenuManagerBase
    {
        /// <summary>
        /// Plays the click sound, then sends the create request only when the zoom module reports
        /// Valid. Any other validity value goes back to the module, which shows the matching
        /// reason, and no request is sent.
        /// </summary>
        private void CraftCreateCardButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            var craftValidity = _cardZoomModule.GetCardCreationValidity();
            if (craftValidity == ECraftValidity.Valid)
                CreateCardWithCurrency();
            else
                _cardZoomModule.ShowCannotCraftMessage(craftValidity);
        }
   

        /// <summary>
        /// Only toggles the rarity held by the zoom module; no request is sent, so the next create
        /// or destroy acts on whichever rarity is now selected.
        /// </summary>
        private void CraftSwapRarityButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            _cardZoomModule.SwapCardRarity();
        }

        /// <summary>
        /// Opens a yes/no confirm popup with the given message. Only Yes runs
        /// DestroyCardForCurrency; No just dismisses, so no destroy request goes out until the
        /// player confirms.
        /// </summary>
        private void AskForCraftConfirmation(string message)
        {
            var infoPopup = GenericPopup.OpenPopup(Strings.Get(StringID.DECKBUILDER_BTN_CRAFT_CARD), message, EPopupType.Confirm);
            infoPopup.SetConfirmAction(DestroyCardForCurrency, Strings.Get(StringID.GENERAL_BTN_YES));
            infoPopup.SetDismissText(Strings.Get(StringID.GENERAL_BTN_NO));
        }

        /// <summary>
        /// Reply to the request started in DestroyCardForCurrency. On success it refreshes the
        /// collection views through OnCraftSucceeded and may trim the open deck. On failure it
        /// shows the craft failure error. The processing popup is revoked in both outcomes, after
        /// the result popup has opened.
        /// </summary>
        private void CardDestroyedHandler(object sender, NodeProfileEventArgs args)
        {
            if (args.success)
            {
                OnCraftSucceeded(Strings.Get(StringID.DECKBUILDER_CARD_DESTROY_SUCCESS));
                SoundManager.Instance.PlaySound(GameSound.CraftingDestroyCard);

                // The deck check runs only while the deck builder column is visible and holds a
                // deck, because CheckDestroyedCardInDeck reads that deck directly.
                if (_deckBuilderColumn.gameObject.activeSelf && _deckBuilderColumn.Deck != null)
                    CheckDestroyedCardInDeck();
            }
            else
                GenericPopup.OpenPopupError(Strings.Get(StringID.DECKBUILDER_CRAFT_MSG_FAIL));

            _infoPopup.Revoke();
        }

        /// <summary>
        /// Reply to CreateCardWithCurrency. It follows the same steps as the destroy reply but has
        /// no deck check, since crafting only adds copies.
        /// </summary>
        private void CardCraftedHandler(object sender, NodeProfileEventArgs args)
        {
            if (args.success)
            {
                OnCraftSucceeded(Strings.Get(StringID.DECKBUILDER_CRAFT_MSG_SUCCESS));
                SoundManager.Instance.PlaySound(GameSound.CraftingCraftCard);
            }
            else
                GenericPopup.OpenPopupError(Strings.Get(StringID.DECKBUILDER_CRAFT_MSG_FAIL));
            _infoPopup.Revoke();
        }

        /// <summary>
        /// Reloads the collection body and refreshes the class selector column so the new card
        /// counts appear, then shows an alert with the given message. When crafting onboarding is
        /// at step 2, dismissing the alert calls NextCraftingStep; at any other step OK just closes
        /// it.
        /// </summary>
        private void OnCraftSucceeded(string successMsg)
        {
            _currentCollectionOverviewBody.ReloadCards();
            _cardCollectionClassSelectorColumn.Refresh();

            var infoPopup = GenericPopup.OpenPopup(Strings.Get(StringID.DECKBUILDER_SCREEN_COLLECTION), successMsg, EPopupType.Alert);

            if (Menu.ClientProfileSession.CraftingOnboarding == 2)
                infoPopup.SetDismissAction(NextCraftingStep, Strings.Get(StringID.GENERAL_BTN_OK));
        }

        /// <summary>
        /// The processing popup is kept in _infoPopup before the request so that
        /// CardDestroyedHandler can revoke it.
        /// </summary>
        private void DestroyCardForCurrency()
        {
            _infoPopup = GenericPopup.OpenProcessingPopup();
            _cardZoomModule.DestroyCard(CardDestroyedHandler);
        }

        /// <summary>
        /// The processing popup is kept in _infoPopup before the request so that CardCraftedHandler
        /// can revoke it.
        /// </summary>
        private void CreateCardWithCurrency()
        {
            _infoPopup = GenericPopup.OpenProcessingPopup();
            _cardZoomModule.CreateCard(CardCraftedHandler);
        }

        /// <summary>
        /// Compares the copies of the selected card and rarity in the open deck with the copies
        /// left in the collection. Example: with 2 in the deck and the collection reduced to 1 by
        /// the destroy, 2 &gt; 1, so RemoveCardFromDeck is called once. With 1 in the deck and 1
        /// left, nothing changes. The bool argument is true only for the Foil alternate rarity.
        /// </summary>
        private void CheckDestroyedCardInDeck()
        {
            var deck = _deckBuilderColumn.Deck;
            int cardId = _cardZoomModule.SelectedCardId;
            var alternateRarityCard = _cardZoomModule.SelectedCardAlternateRarity;

            int nbOfCardInDeck = deck.Cards.GetCardQuantity(cardId, alternateRarityCard);
            int nbOfCardInCollection = Menu.ClientProfileSession.CardsCollection.GetCardQuantity(cardId, alternateRarityCard);

            //card was destroyed, need to check if we need to remove it from the deck
            if (nbOfCardInDeck > nbOfCardInCollection)
                RemoveCardFromDeck(cardId, alternateRarityCard == CardAlternateRarity.Foil);
        }

        /// <summary>
        /// Sends the command with the caller's callback and then shows the processing popup in
        /// _infoPopup, the same field the reply handlers in this class revoke.
        /// </summary>
        private void RequestDeckProfileCommand(ProfileCommand command, EventHandler<NodeProfileEventArgs> callback)
        {
            Menu.ClientProfileSession.RequestProfileCommand(command, callback);
            _infoPopup = GenericPopup.OpenProcessingPopup();
        }

        /// <summary>
        /// Callback for the shared card bundle. On success it hides loading, re-enables
        /// interactions on the collection body and opens the collection; on error it takes the
        /// common bundle error path.
        /// </summary>
        private void DeckbuilderGenericCardsLoaded(LoadAssetBundleCallbackArgs args)
        {
            if (!args.Error)
            {
                ShowLoading(false);
                _currentCollectionOverviewBody.EnableInteractions(true);
                OpenCollection();
            }
            else
            {
                HandleDeckBuilderLoadingLocketsError(args.BundleName);
            }
        }

        /// <summary>
        /// Callback for the class-specific bundle. It loads the cards for the class currently
        /// picked in the class selector, hides loading, and then frees memory.
        /// </summary>
        private void DeckbuilderSpecificCardsLoaded(LoadAssetBundleCallbackArgs args)
        {
            if (!args.Error)
            {
                _currentCollectionOverviewBody.LoadCardsForClass(_cardCollectionClassSelectorColumn.ClassSelector.SelectedCharacterType);
                ShowLoading(false);
                //Ensure memory release
                Resources.UnloadUnusedAssets(); 
                GC.Collect();
            }
            else
            {
                HandleDeckBuilderLoadingLocketsError(args.BundleName);
            }
        }

        /// <summary>
        /// Shared error path for both bundle callbacks. It shows the card initialization error,
        /// returns to the main menu and logs the name of the failing bundle.
        /// </summary>
        private void HandleDeckBuilderLoadingLocketsError(string bundleName)
        {
            GenericPopup.OpenPopupError(Strings.Get(StringID.ERROR_MSG_CARD_INITIALIZATION));
            BackToMainMenu();
            Debug.LogErrorFormat("DeckBuilder - Cannot load asset bundle {0}", bundleName);
        }

        //Settings
        private void SettingsButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            ChangeState(EMenuState.Settings);
        }

        /// <summary>
        /// Runs on entering the Settings state that SettingsButtonHandler requests.
        /// </summary>
        private void OnEnterSettingsState()
        {
            SoundManager.Instance.SetContextState(ContextState.Settings);

            _menuSkeleton.Header.gameObject.SetActive(true);
            //The settings selected button setup the proper column and body
            SetColumn(_settingSelectorColumn);
            //Set the first body as the selected tab
            SetBody(_settingsBody);

            SetHeaderTitle(Strings.Get(StringID.SETTINGS_TITLE));
            SetBackAction(BackToMainMenu);

            _settingSelectorColumn.SelectSettingsButton();

            // Both connection indicators are synced from the social UI and the login handler each
            // time this state is entered, so the screen reflects them at open time.
            _settingsBody.SetFacebookConnect(_socialUi.FacebookConnected);
            _settingsBody.UplayConnectionSwitch.IsOn = MsdkHandler.Instance.isPlaygroundLoggedIn();
        }
        
        /// <summary>
        /// The switch value has already flipped when this runs, so IsOn true means it was off
        /// before the tap. In that case the handler puts the switch back to off and moves to the
        /// Login state with the migration panel. Otherwise it puts the switch back to on and asks
        /// the player to confirm a logout.
        /// </summary>
        private void SettingsUplayButtonHandler()
        {
            //For some reason the toggle is already changed even before this event is called.
            if (_settingsBody.UplayConnectionSwitch.IsOn)
            {
                //Should be off
                _settingsBody.UplayConnectionSwitch.IsOn = false;

                SetState(EMenuState.Login);
                GoToMigrationPanel(false);
            }
            else
            {
                //Should be On
                _settingsBody.UplayConnectionSwitch.IsOn = true;

                //No need to check if connected, since this will be hidden or shown depending if connected.
                var logoutPopup = GenericPopup.OpenPopup(Strings.Get(StringID.SETTINGS_BTN_LOGOUT), Strings.Get(StringID.MESSAGE_DESC_LOG_OUT_QUESTION), EPopupType.Confirm);
                logoutPopup.SetDismissText(Strings.Get(StringID.GENERAL_BTN_NO));
                logoutPopup.SetConfirmAction(ConfirmLogoutRequestButtonHandler, Strings.Get(StringID.GENERAL_BTN_YES));
            }
        }

        /// <summary>
        /// Unlike settings, this opens the credits body directly without a state change. It still
        /// reuses the settings column and sound context, and back returns to the main menu.
        /// </summary>
        private void CreditsButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            SoundManager.Instance.SetContextState(ContextState.Settings);

            _menuSkeleton.Header.gameObject.SetActive(true);
            SetColumn(_settingSelectorColumn);
            SetBody(_creditBody);

            SetHeaderTitle(Strings.Get(StringID.SETTINGS_BTN_CREDITS));
            SetBackAction(BackToMainMenu);
        }

        /// <summary>
        /// Same pattern as credits, with the notifications body and title.
        /// </summary>
        private void NotificationButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            SoundManager.Instance.SetContextState(ContextState.Settings);

            _menuSkeleton.Header.gameObject.SetActive(true);
            SetColumn(_settingSelectorColumn);
            SetBody(_notificationsBody);

            SetHeaderTitle(Strings.Get(StringID.SETTINGS_TITLE_NOTIFICATION));
            SetBackAction(BackToMainMenu);
        }

        /// <summary>
        /// wasConnected is the state before the toggle: true unlinks the account and false starts a
        /// login, both through the social UI.
        /// </summary>
        private void SettingsFacebookButtonStateChangedHandler(bool wasConnected)
        {
            if (wasConnected)
            {
                //Unregister from facebook
                _socialUi.UnlinkFacebook();
            }
            else
            {
                //Register to facebook
                _socialUi.LoginToFacebook();
            }
        }

        private void MissionsButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            ChangeState(EMenuState.Missions);
        }
        
        /// <summary>
        /// Runs on entering the Missions state. It blurs the camera view, shows the body, and
        /// rebuilds and fills the mission lines before wiring their buttons, so listeners attach to
        /// the freshly created lines.
        /// </summary>
        private void OnEnterMissionsState()
        {
            SoundManager.Instance.SetContextState(ContextState.Missions);

            _menuSkeleton.BlurCameraView(true);   
            _missionsBody.gameObject.SetActive(true);

            //Refresh Panel
            _missionsBody.InstantiateMissionLines();
            _missionsBody.FillMissionInfos();

            // The loop runs over the instantiated lines and fetches the mission by the same index,
            // so a click on line i collects mission i.
            for (int i = 0; i < _missionsBody.MissionLinesList.Count; i++)
            {
                // Avoid modified closure issue
                var mission = Menu.MissionManager.GetMissionAtIndex(i);
                int missionIndex = i;
                _missionsBody.MissionLinesList[i].CollectButonClickedEvent.AddListener(() =>
                {
                    CollectReward(mission, missionIndex);
                });
            }

            // The back button and the Android back key both lead to MissionBackButtonHandler. The
            // key listener pushed here is popped in OnLeaveMissionsState.
            _missionsBody.BackButtonEvent.AddListener(MissionBackButtonHandler);

            //Register Android back button for mission panel
            MsdkHandler.Instance.PushAndroidBackKeyListner(MissionBackButtonHandler, false);

            // Onboarding is checked last because it may add a second listener to the first line,
            // which was wired in the loop above.
            CheckMissionsOnboarding();
        }

        /// <summary>
        /// Undoes the enter step: removes the blur, clears the count of new missions, hides the
        /// body, and pops the Android back listener pushed on enter.
        /// </summary>
        private void OnLeaveMissionsState()
        {
            _menuSkeleton.BlurCameraView(false);
            Menu.ClientProfileSession.NbOfNewMission = 0;
            _missionsBody.gameObject.SetActive(false);
            MsdkHandler.Instance.PopAndroidBackKeyListner();
        }

        /// <summary>
        /// Acts only at main menu onboarding step 3. If the first mission is complete but not yet
        /// marked collected in the session, the player is guided to collect it. The first line gets
        /// FirstRewardCollected, a pointing hand appears on its button, and back is locked until
        /// then. Otherwise the step is skipped by moving from 3 to 4, and the hand is removed.
        /// </summary>
        private void CheckMissionsOnboarding()
        {
            if (Menu.ClientProfileSession.MainMenuOnboarding == 3)
            {
                // The onboarding mission only work if the first mission has never been completed
                var firstMission = Menu.MissionManager.GetMissionAtIndex(0);

                if (firstMission.IsComplete &&
                    Menu.ClientProfileSession.CurrentCompletedMissions[0] == false)
                {
                    var firstMissionLine = _missionsBody.MissionLinesList[0];
                    firstMissionLine.CollectButonClickedEvent.AddListener(FirstRewardCollected);
                    ShowPressingHandOnButton(firstMissionLine.CollectButton);
                    _missionsBody.SetBackButtonInteractable(false);
                }
                else
                {
                    Menu.ClientProfileSession.MainMenuOnboarding++;
                    DestroyPressingHand();
                }
            }
        }

        /// <summary>
        /// Playing the back sound and changing to MainMenu triggers OnLeaveMissionsState, which
        /// cleans up the panel.
        /// </summary>
        private void MissionBackButtonHandler()
        {    
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);
            ChangeState(EMenuState.MainMenu);
        }

        /// <summary>
        /// Each completed achievement at once sends a claim command for its id. No processing popup
        /// is opened, and the reply goes to AchievmentRewardClaimedHandler.
        /// </summary>
        private void AchievmentCompletedHandler(object sender, AchievmentCompletedArgs e)
        {
            var command = new ClaimAchievmentRewardProfileCommand { AchievmentId = e.AchievmentId };
            Menu.ClientProfileSession.RequestProfileCommand(command, AchievmentRewardClaimedHandler);
        }

        /// <summary>
        /// On success the reply is read as a task completion carrying ClaimTaskRewardData. A TaskId
        /// of -1 shows nothing and raises no error. Any other id looks up the rewards, description
        /// and title by that id and shows them in the reward module, which closes on click. Missing
        /// data or a failed reply opens the generic error popup, and a failure also logs the code
        /// and message.
        /// </summary>
        private void AchievmentRewardClaimedHandler(object sender, NodeProfileEventArgs e)
        {
            if (e.success)
            {
                var completedTaskArgs = e as ProfileTaskCompleteEventArgs;
                var data = completedTaskArgs.output.data as ClaimTaskRewardData;

                if (data != null)
                {
                    int taskId = data.TaskId;

                    if (taskId != -1)
                    {
                        var rewards = RewardManager.GetRewardListParametersFromHolderId(taskId);
                        string subTitle = Strings.GetLocalizedTaskDescription(taskId);
                        string title = Strings.GetLocalizedRewardScreenTitle(taskId);

                        _rewardModule.Display(title, subTitle, rewards);
                        _rewardModule.SetClickAction(_rewardModule.Undisplay);
                    }
                }
                else
                {
                    GenericPopup.OpenPopupError();
                }
            }
            else
            {
                //Something went wrong
                GenericPopup.OpenPopupError();
                Debug.LogError("Error #" + e.errorCode + " ErrorMessage: " + e.errorMessage);
            }
        }

        /// <summary>
        /// One-shot listener added by CheckMissionsOnboarding. It removes itself from the first
        /// line, moves main menu onboarding from 3 to 4, removes the hand and unlocks back. The
        /// line's regular CollectReward listener runs on the same click as well.
        /// </summary>
        private void FirstRewardCollected()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            var missionLine = _missionsBody.MissionLinesList[0];
            missionLine.CollectButonClickedEvent.RemoveListener(FirstRewardCollected);
            Menu.ClientProfileSession.MainMenuOnboarding++;
            DestroyPressingHand();
            _missionsBody.SetBackButtonInteractable(true);
        }

        /// <summary>
        /// Sends a request only when the mission is complete; a click on an incomplete mission just
        /// plays the sound. The command carries the line index and the reward, and the reply lambda
        /// keeps the mission so its handler can show it. The processing popup opens after the
        /// request is sent.
        /// </summary>
        private void CollectReward(Mission mission, int missionIndex)
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (mission.IsComplete)
            {
                var command = new CollectMissionRewardProfileCommand { MissionIndex = missionIndex, Reward = mission.MissionParameters.Reward };
                Menu.ClientProfileSession.RequestProfileCommand(command, (sender, e) => CollectMissionRewardHandler(e, mission));

                _infoPopup = GenericPopup.OpenProcessingPopup();
            }
        }

        /// <summary>
        /// Revokes the processing popup first in both outcomes. On success it shows the single
        /// mission reward with the mission's title and description and refreshes the panel; on
        /// failure it shows the server's error message.
        /// </summary>
        private void CollectMissionRewardHandler(NodeProfileEventArgs e, Mission mission)
        {
            RevokeInfoPopup();

            if (e.success)
            {
                var rewardList = new List<RewardParameters> { mission.MissionParameters.Reward };
                _rewardModule.Display(mission.ComputeMissionTitle(), mission.ComputeMissionDecription(), rewardList);
                _rewardModule.SetClickAction(_rewardModule.Undisplay);
                _missionsBody.Refresh();
            }
            else
                GenericPopup.OpenPopupError(e.errorMessage);
        }

        /// <summary>
        /// Moves quest onboarding from 2 to 3; any other value is left unchanged.
        /// </summary>
        private void CheckQuestOnboarding()
        {
            if (Menu.ClientProfileSession.QuestOnboarding == 2)
                Menu.ClientProfileSession.QuestOnboarding++;
        }

        /// <summary>
        /// Looks up an existing SocialUI in the scene; InitSocialUi spawns a new one only when this
        /// leaves the field null.
        /// </summary>
        private void FindSocialUi()
        {
            _socialUi = FindObjectOfType<SocialUI>();
        }

        /// <summary>
        /// Spawns a SocialUI from the profile only when none is held, then subscribes this manager
        /// to its events.
        /// </summary>
        private void InitSocialUi()
        {
            if (_socialUi == null)
                _socialUi = SocialUI.SpawnSocialUi(Menu.ClientProfileSession.Profile);
            RegisterToSocialUi();
        }

        /// <summary>
        /// Unsubscribes while the reference is still set, because UnregisterFromSocialUi returns
        /// early on null. It then clears and drops the instance, so a later InitSocialUi spawns a
        /// new one unless FindSocialUi runs first.
        /// </summary>
        private void ShutdownSocialUi()
        {
            UnregisterFromSocialUi();

            if (_socialUi != null)
                _socialUi.Clear();
            _socialUi = null;
        }

        /// <summary>
        /// Each handler added here has a matching removal in UnregisterFromSocialUi. A new event
        /// must go into both lists, or the manager stays subscribed after shutdown.
        /// </summary>
        private void RegisterToSocialUi()
        {
            if (_socialUi == null)
                return;

            _socialUi.InvitationSentAction += SocialInvitationSentHandler;
            _socialUi.InvitationSentErrorAction += SocialInvitationSentErrorHandler;
            _socialUi.RemoveFriendAction += SocialRemoveFriendHandler;
            _socialUi.ChallengeFriendAction += SocialChallengeFriendHandler;
            _socialUi.ChallengeReceivedAction += SocialChallengeReceivedHandler;
            _socialUi.ChallengeDeclinedByFriendAction += SocialChallengeDeclinedHandler;
            _socialUi.ChallengeCancelledByFriendAction += SocialChallengeCancelledHandler;
            _socialUi.ChallengeAwaitingFriend += SocialChallengeAwaitingFriendHandler;
            _socialUi.ChooseClassForChallengeAction += SocialChooseClassForChallengeHandler;
            _socialUi.ChallengeReadyAction += SocialPlayChallengeHandler;
            _socialUi.ChallengeErrorAction += SocialChallengeErrorHandler;
            _socialUi.FacebookConnectionChangedState += FacebookConnectionChangedStateHandler;
            _socialUi.MigrationWithFacebookRequested += MigrationWithFacebookRequestedHandler;
        }

        private void UnregisterFromSocialUi()
        {
            if (_socialUi == null)
                return;

            _socialUi.InvitationSentAction -= SocialInvitationSentHandler;
            _socialUi.InvitationSentErrorAction -= SocialInvitationSentErrorHandler;
            _socialUi.RemoveFriendAction -= SocialRemoveFriendHandler;
            _socialUi.ChallengeFriendAction -= SocialChallengeFriendHandler;
            _socialUi.ChallengeReceivedAction -= SocialChallengeReceivedHandler;
            _socialUi.ChallengeDeclinedByFriendAction -= SocialChallengeDeclinedHandler;
            _socialUi.ChallengeCancelledByFriendAction -= SocialChallengeCancelledHandler;
            _socialUi.ChallengeAwaitingFriend -= SocialChallengeAwaitingFriendHandler;
            _socialUi.ChooseClassForChallengeAction -= SocialChooseClassForChallengeHandler;
            _socialUi.ChallengeReadyAction -= SocialPlayChallengeHandler;
            _socialUi.ChallengeErrorAction -= SocialChallengeErrorHandler;
            _socialUi.FacebookConnectionChangedState -= FacebookConnectionChangedStateHandler;
            _socialUi.MigrationWithFacebookRequested -= MigrationWithFacebookRequestedHandler;
        }

        /// <summary>
        /// Opens the social network body with the same column and back action as the other settings
        /// screens.
        /// </summary>
        private void SocialButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            SoundManager.Instance.SetContextState(ContextState.Settings);

            _menuSkeleton.Header.gameObject.SetActive(true);
            SetColumn(_settingSelectorColumn);
            SetBody(_socialNetworkBody);

            SetHeaderTitle(Strings.Get(StringID.SETTINGS_BTN_STAY_TUNED));
            SetBackAction(BackToMainMenu);

        }

        //Social Button Handler
        private void SocialInvitationSentHandler(string friendName)
        {
            string popupMessage = string.Format(Strings.Get(StringID.SOCIAL_DESC_INVITE_SENT), friendName);
            GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), popupMessage, EPopupType.Alert);
        }

        /// <summary>
        /// The text depends on the error code. The code equal to UNKNOWN_GAMER_TAG_ERROR picks the
        /// unknown tag string, and every other code picks the generic invite failure. Both are
        /// formatted with the friend name.
        /// </summary>
        private void SocialInvitationSentErrorHandler(string friendName, int errorCode)
        {
            const int UNKNOWN_GAMER_TAG_ERROR = 0x20000F1;

            StringID popupMessageId = StringID.MESSAGE_ERR_DESC_INVITE_FAIL;
            if(errorCode == UNKNOWN_GAMER_TAG_ERROR)
            {
                popupMessageId = StringID.MESSAGE_ERR_DESC_UNKNOWN_GAMERTAG;
            }

            string popupMessage = Strings.GetFormat(popupMessageId, friendName);
            GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), popupMessage, EPopupType.Alert);
        }

        /// <summary>
        /// Asks for confirmation first. The friend id is captured in the confirm lambda, so only
        /// Yes calls RemoveFriend with it.
        /// </summary>
        private void SocialRemoveFriendHandler(string friendName, string friendId)
        {
            string popupMessage = Strings.GetFormat(StringID.MESSAGE_DESC_FRIEND_REMOVE, friendName);
            var infoPopup = GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), popupMessage, EPopupType.Confirm);
            infoPopup.SetDismissText(Strings.Get(StringID.GENERAL_BTN_NO));
            infoPopup.SetConfirmAction(() => SocialRemoveFriendConfirmHandler(friendId), Strings.Get(StringID.GENERAL_BTN_YES));
        }

        private void SocialRemoveFriendConfirmHandler(string friendId)
        {
            _socialUi.RemoveFriend(friendId);
        }

        /// <summary>
        /// Shows a waiting popup whose dismiss button cancels the outgoing challenge. It is kept in
        /// _challengingPopup so that a later decline, cancel or new challenge can revoke it.
        /// </summary>
        private void SocialChallengeFriendHandler(string friendName)
        {
            //Cleanup any previous popup waiting.
            RevokeChallengePopup();

            string popupMessage = Strings.GetFormat(StringID.SOCIAL_DESC_CHALLENGE_WAITING, friendName);
            _challengingPopup = GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), popupMessage, EPopupType.Alert);
            _challengingPopup.SetDismissAction(SocialCancelChallengeHandler, Strings.Get(StringID.GENERAL_BTN_CANCEL));
        }

        private void SocialCancelChallengeHandler()
        {
            //The waiting popup get revoked instantly, it's replaced by a challenge cancelled popup when receiving the message from the friend.
            _socialUi.CancelChallenge();
        }

        /// <summary>
        /// Incoming challenge: No routes to the decline handler and Yes to the accept handler, both
        /// kept in _challengingPopup.
        /// </summary>
        private void SocialChallengeReceivedHandler(string friendName)
        {
            //Cleanup any previous popup waiting.
            RevokeChallengePopup();

            string popupMessage = Strings.GetFormat(StringID.SOCIAL_DESC_CHALLENGE, friendName);
            _challengingPopup = GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), popupMessage, EPopupType.Confirm);
            _challengingPopup.SetDismissAction(SocialDeclineChallengeHandler, Strings.Get(StringID.GENERAL_BTN_NO));
            _challengingPopup.SetConfirmAction(SocialAcceptChallengeHandler, Strings.Get(StringID.GENERAL_BTN_YES));
        }

        /// <summary>
        /// Replaces the current challenge popup with a decline notice naming the friend. OK runs
        /// SocialChallengeCancelledAcknowledgeHandler.
        /// </summary>
        private void SocialChallengeDeclinedHandler(string friendName)
        {
            RevokeChallengePopup();
            _challengingPopup = GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND),
                                              Strings.GetFormat(StringID.MESSAGE_DESC_CHALLENGE_DECLINED, friendName),
                                              EPopupType.Alert);
            _challengingPopup.SetDismissAction(SocialChallengeCancelledAcknowledgeHandler, Strings.Get(StringID.GENERAL_BTN_OK));
        }
    }
}
