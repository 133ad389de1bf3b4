/*
 * Builds the menu's right-hand bodies and overlay modules, runs the menu state machine, and
 * handles header, popup, server and login callbacks for this partial menu manager. The Init
 * methods instantiate prefabs and connect their events to handlers declared elsewhere in the
 * class. There are two collection bodies, mini and big, and a saved preference picks which one is
 * current. ChangeState runs the old state's leave hook, stores the new state and raises
 * MenuStateChangedEvent, then runs the enter hook, while SetColumn and SetBody swap the visible
 * panels. The server handlers unsubscribe themselves after one call, and a season reset chains the
 * rank popup, the reward module and the new-season popup through dismiss actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Assets.Scripts.Crafting;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.Modules;
using Assets.Scripts.Mono.Menus.Popups;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TouchScript.Devices.Display;

namespace Assets.Scripts.Mono.Menus
{
    public partial class MenuUIManager : MenuManagerBase
    {
        #region Right Bodies Related Behaviour

        /// <summary>
        /// Creates the mini-card collection body and wires its drag handler. The drag-began
        /// listener is added on top of the shared ones from InitCardDragEvents, so drags that start
        /// in the collection get their own handling.
        /// </summary>
        private void InitMiniCardCollectionOverviewBody()
        {
            _miniCardCollectionOverviewBody = InstantiateRightBody<CollectionOverviewBody>(EMenuPrefab.MiniCardCollectionOverviewBody);
            InitCardDragEvents(_miniCardCollectionOverviewBody.CardDragHandler);
            _miniCardCollectionOverviewBody.CardDragHandler.CardDragBeganEvent.AddListener(CardDragFromCollectionBeganHandler);
        }

        /// <summary>
        /// Same wiring as the mini variant, but for the big-card prefab. Both bodies exist at once,
        /// and InitCurrentCardCollectionOverviewBody decides which one is current.
        /// </summary>
        private void InitBigCardCollectionOverviewBody()
        {
            _bigCardCollectionOverviewBody = InstantiateRightBody<CollectionOverviewBody>(EMenuPrefab.CardCollectionOverviewBody);
            InitCardDragEvents(_bigCardCollectionOverviewBody.CardDragHandler);
            _bigCardCollectionOverviewBody.CardDragHandler.CardDragBeganEvent.AddListener(CardDragFromCollectionBeganHandler);
        }

        /// <summary>
        /// Wiring shared by both collection bodies: clicks, double-clicks, drops and drags all go
        /// to the same handlers whichever body raised them.
        /// </summary>
        private void InitCardDragEvents(ScrollableCardDragHandler cardDragHandler)
        {
            cardDragHandler.CardClickedEvent.AddListener(CardClickedHandler);
            cardDragHandler.CardDoubleClickedEvent.AddListener(CardDoubleClickedHandler);
            cardDragHandler.CardDroppedEvent.AddListener(CardDroppedHandler);
            cardDragHandler.CardDraggingEvent.AddListener(CardDraggingHandler);
            // Dragged card copies are created under the skeleton's transform and drawn with the
            // menu camera, so _menuSkeleton must already exist when this runs.
            cardDragHandler.InitDraggedCards(_menuSkeleton.transform);
            cardDragHandler.SetRenderCamera(_menuSkeleton.MenuCamera);
        }

        /// <summary>
        /// Both collection bodies must already be instantiated, or the current body is set to null.
        /// A stored value of 1 selects mini cards; any other value, including the default 0 when
        /// the key was never saved, selects the big-card body.
        /// </summary>
        private void InitCurrentCardCollectionOverviewBody()
        {
            bool useMiniCards = PlayerPrefs.GetInt("UseMiniCardsCollection") == 1;
            _currentCollectionOverviewBody = useMiniCards ? _miniCardCollectionOverviewBody : _bigCardCollectionOverviewBody;
            // The header switch button is set from the same flag, so the toggle shows the saved
            // choice.
            _menuSkeleton.Header.SetSwitchButtonState(useMiniCards);
        }

        /// <summary>
        /// The deck information body forwards its rename and delete clicks to the deck-editing
        /// handlers.
        /// </summary>
        private void InitDeckInformationBody()
        {
            _deckInformationBody = InstantiateRightBody<DeckInformationBody>(EMenuPrefab.DeckInformationBody);
            _deckInformationBody.RenameDeckButtonClickedEvent.AddListener(EditDeckNameButtonHandler);
            _deckInformationBody.DeleteDeckButtonClickedEvent.AddListener(DeleteDeckButtonHandler);
        }

        /// <summary>
        /// Launching a mission from the tutorial body goes through TutorialMissionButtonHandler.
        /// </summary>
        private void InitTutorialBody()
        {
            _tutorialBody = InstantiateRightBody<TutorialBody>(EMenuPrefab.TutorialBody); 
            _tutorialBody.TutorialLaunchedEvent.AddListener(TutorialMissionButtonHandler);
        }

        private void InitWipBody()
        {
            _wipBody = InstantiateRightBody<WipBody>(EMenuPrefab.WipBody);
        }

        private void InitQuestBody()
        {
            _questBody = InstantiateRightBody<QuestBody>(EMenuPrefab.QuestBody);
        }

        #region Modules Instantiation

        /// <summary>
        /// Loads and instantiates the zoom module, hooks the overlay click and the three crafting
        /// buttons, then hides the module so it starts closed.
        /// </summary>
        private void InitCardZoomModule()
        {
            CardZoomModule cardZoomModulePrefab = AssetLoadingUtilities.LoadMenuPrefab<CardZoomModule>(EMenuPrefab.CardZoomModule);
            _cardZoomModule = Instantiate(cardZoomModulePrefab);
            _cardZoomModule.OverlayClickedEvent.AddListener(CardZoomOverlayClickedHandler);
            _cardZoomModule.DestroyCardButtonClickedEvent.AddListener(CraftDestroyCardButtonHandler);
            _cardZoomModule.CreateCardButtonClickedEvent.AddListener(CraftCreateCardButtonHandler);
            _cardZoomModule.SwapCardRarityButtonClickedEvent.AddListener(CraftSwapRarityButtonHandler);
            _cardZoomModule.Hide();
        }

        /// <summary>
        /// The reward module is initialised and then deactivated. It appears only when Display is
        /// called, for example by OpenSeasonResetRewardPopup.
        /// </summary>
        private void InitRewardModule()
        {
            RewardModule rewardModulePrefab = AssetLoadingUtilities.LoadMenuPrefab<RewardModule>(EMenuPrefab.RewardMenuModule);
            _rewardModule = Instantiate(rewardModulePrefab);
            _rewardModule.Init();
            _rewardModule.gameObject.SetActive(false);
        }

        /// <summary>
        /// The rank popup starts inactive. SeasonResetHandler and OpenSeasonStartPopup display it.
        /// </summary>
        private void InitRankPopup()
        {
            RankPopup rankPopupPrefab = AssetLoadingUtilities.LoadMenuPrefab<RankPopup>(EMenuPrefab.SeasonRankPopup);
            _rankPopup = Instantiate(rankPopupPrefab);
            _rankPopup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Gives the zoom module a Crafter bound to the current profile, and does so only once.
        /// This needs _cardZoomModule to exist already. Once a crafter is set, later calls return
        /// early and do not replace it.
        /// </summary>
        private void InitializeCrafting()
        {
            if (_cardZoomModule.IsCrafterSet)
            {
                return;
            }

            var crafter = new Crafter(Menu.ClientProfileSession.Profile);
            _cardZoomModule.SetCrafter(crafter);
        }

        #endregion

        #endregion

        #region Menu State Behaviour

        /// <summary>
        /// A null handler is ignored rather than added.
        /// </summary>
        public void RegisterToMenuStateChangedEvent(EventHandler<MenuStateChangedArgs> handler)
        {
            if (handler != null)
            {
                this.MenuStateChangedEvent += handler;
            }
        }

        /// <summary>
        /// Mirrors the register call: a null handler is ignored rather than removed.
        /// </summary>
        public void UnregisterFromMenuStateChangedEvent(EventHandler<MenuStateChangedArgs> handler)
        {
            if (handler != null)
            {
                this.MenuStateChangedEvent -= handler;
            }
        }

        /// <summary>
        /// The order is the leave hook for the old state, then the state swap and event, then the
        /// enter hook. As a result, MenuStateChangedEvent listeners see the new state before its
        /// enter hook has run. Asking for the current state does nothing; for example,
        /// ChangeState(MainMenu) while already in MainMenu runs no hooks.
        /// </summary>
        private void ChangeState(EMenuState next)
        {
            if (CanGoToState(next))
            {
                OnLeaveCurrentState();
                this.SetState(next);
                this.OnEnterState(next);
            }
        }

        /// <summary>
        /// The previous state is captured before it is overwritten, so the event args and the log
        /// carry both states, for example "From Login to MainMenu".
        /// </summary>
        private void SetState(EMenuState next)
        {
            EMenuState previous = _currentState;
            _currentState = next;
            this.OnMenuStateChanged(new MenuStateChangedArgs(previous, next));
            this.LogMenuState(string.Format("From {0} to {1}", previous, next));
        }

        private bool CanGoToState(EMenuState next)
        {
            return (next != _currentState);
        }

        /// <summary>
        /// Only the listed states have enter hooks. Any other value falls to default and gets only
        /// the state swap.
        /// </summary>
        private void OnEnterState(EMenuState state)
        {
            switch (state)
            {
                case EMenuState.Login:
                    this.OnEnterLoginState();
                    break;
                case EMenuState.MainMenu:
                    this.OnEnterMainMenuState();
                    break;
                case EMenuState.PlayModeSelection:
                    this.OnEnterPlayModeSelectionState();
                    break;
                case EMenuState.DeckBuilder:
                    this.OnEnterDeckBuilderState();
                    break;
                case EMenuState.Shop:
                    this.OnEnterShopState();
                    break;
                case EMenuState.CardPackOpening:
                    this.OnEnterCardPackOpeningState();
                    break;
                case EMenuState.Settings:
                    this.OnEnterSettingsState();
                    break;
                case EMenuState.Missions:
                    this.OnEnterMissionsState();
                    break;
                case EMenuState.WardRobe:
                    this.OnEnterWardRobeState();
                    break;
                case EMenuState.Tutorial:
                    this.OnEnterTutorialState();
                    break;
				default:
					break;
            }
        }

        /// <summary>
        /// This must run before SetState because it switches on _currentState. Only five states
        /// have leave hooks; leaving Login, MainMenu, Settings, WardRobe or Tutorial runs no
        /// cleanup here.
        /// </summary>
        private void OnLeaveCurrentState()
        {
            switch (_currentState)
            {
                case EMenuState.PlayModeSelection:
                    this.OnLeavePlayModeSelectionState();
                    break;
                case EMenuState.DeckBuilder:
                    this.OnLeaveDeckBuilderState();
                    break;
                case EMenuState.Shop:
                    this.OnLeaveShopState();
                    break;
                case EMenuState.CardPackOpening:
                    this.OnLeaveCardPackOpeningState();
                    break;
                case EMenuState.Missions:
                    this.OnLeaveMissionsState();
                    break;
				default:
					break;
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so a listener unsubscribing
        /// between the check and the call cannot make it null.
        /// </summary>
        private void OnMenuStateChanged(MenuStateChangedArgs args)
        {
            EventHandler<MenuStateChangedArgs> handler = MenuStateChangedEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Logging happens only when _logMenuStates is set, and every message gets a "[MenuState] "
        /// prefix.
        /// </summary>
        private void LogMenuState(string log)
        {
            if (_logMenuStates)
            {
                Debug.Log("[MenuState] " + log);
            }
        }

        /// <summary>
        /// The previous column is hidden before the new one is shown, so only one column is visible
        /// at a time. Passing the already active column returns early. The argument must not be
        /// null, since Show is called on it.
        /// </summary>
        private void SetColumn(LeftColumn column)
        {
            if (_activeColumn == column)
            {
                return;
            }

            if (_activeColumn != null)
            {
                _activeColumn.Hide();
            }

            _activeColumn = column;
            _activeColumn.Show();
        }

        /// <summary>
        /// Same swap rule as SetColumn, applied to right bodies: it returns early for the active
        /// body, hides the old one, and shows a non-null new one.
        /// </summary>
        private void SetBody(RightBody body)
        {
            if (_activeBody == body)
            {
                return;
            }

            if (_activeBody != null)
            {
                _activeBody.Hide();
            }

            _activeBody = body;
            _activeBody.Show();
        }

        /// <summary>
        /// The action is stored for the header back button and also pushed as the Android back-key
        /// listener, so both inputs run the same action.
        /// </summary>
        private void SetBackAction(UnityAction backAction)
        {
            _currentBackAction = backAction;
            MsdkHandler.Instance.PushAndroidBackKeyListner(backAction, true);
        }

        private void SetHeaderTitle(string title)
        {
            _menuSkeleton.Header.SetTitle(title);
        }

        /// <summary>
        /// Unity calls this when the app pauses or resumes; the flag is passed straight to Globals.
        /// </summary>
        private void OnApplicationPause(bool applicationIsLosingFocus)
        {
            Globals.OnApplicationPause(applicationIsLosingFocus);
        }

        /// <summary>
        /// Once tracking is ready, the version text is refreshed with the tracking profile id.
        /// </summary>
        private void TrackingManagerReadyHandler()
        {
            this.SetVersionText(TrackingManager.ProfileId);
        }

        #endregion

        #region Header

        /// <summary>
        /// The back sound plays even when no back action is set. The action run is whichever one
        /// SetBackAction stored last.
        /// </summary>
        private void HeaderBackButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);

            if (_currentBackAction != null)
            {
                _currentBackAction();
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Pausing disposes any matchmaking client, passing true.
        /// </summary>
        private void PauseHandler(object sender, EventArgs e)
        {
            DisposeMatchmakingClient(true);
        }

        /// <summary>
        /// Event triggered when clicking on the user survey button
        /// </summary>
        private void SurveyButtonHandler()
        {
            // Opens the survey page in the system browser, with the session's user id added as a
            // query value.
            Application.OpenURL("http://surveys.example/s/card-game/?var=" + VallaraSession.MainInstance.UserId);
        }

        /// <summary>
        /// Event triggered when clicking on the FAQ button
        /// </summary>
        private void FaqButtonHandler()
        {
            Application.OpenURL("https://support.example/en-US/games/4905?platform=61");
        }

        /// <summary>
        /// Any info popup is cleared first. Then at most one waiting popup is opened.
        /// _maintenancePopup is shared with the version-mismatch popup, so if either one is stored,
        /// this call returns without opening another.
        /// </summary>
        private void MaintenanceDetectedHandler(object source, EventArgs e)
        {
            RevokeInfoPopup();

            if (this._maintenancePopup != null)
            {
                return;
            }

            this._maintenancePopup =
                GenericPopup.OpenWaitingPopup("Our servers are currently in maintenance. Please come back in a few minutes.");
        }

        /// <summary>
        /// Closes and clears the maintenance popup, then reruns the version check. If an update is
        /// required, its popup appears right after maintenance ends.
        /// </summary>
        private void MaintenanceFinishedHandler(object source, EventArgs e)
        {
            if (this._maintenancePopup != null)
            {
                this._maintenancePopup.Revoke();
                this._maintenancePopup = null;
            }

            VersionMismatchDetectedHandler(source, e);
        }

        /// <summary>
        /// Returns while any popup is held in _maintenancePopup. A game update takes precedence
        /// over a data update. If neither flag is set, no popup appears. The popup's only button
        /// quits the application.
        /// </summary>
        private void VersionMismatchDetectedHandler(object source, EventArgs e)
        {
            if (this._maintenancePopup != null)
            {
                return;
            }

            string popupTitle;
            string popupMessage;

            if (NodeOnlineService.GameUpdateRequired)
            {
                popupTitle = "Game update";
                popupMessage = Strings.Get(StringID.MESSAGE_WARNING_DESC_FORCED_UPDATE);
            }
            else
            if (NodeOnlineService.DataUpdateRequired)
            {
                popupTitle = "Data update";
                popupMessage = "A data update is required. Please restart your game to continue.";
            }
            else
            {
                return;
            }

            this._maintenancePopup = GenericPopup.OpenPopup(popupTitle, popupMessage, EPopupType.Alert);
            this._maintenancePopup.SetDismissAction(VersionMismatchConfirmationHandler, Strings.Get(StringID.GENERAL_BTN_OK));
        }


        /// <summary>
        /// Quits instead of closing the popup, so the player cannot go on without updating.
        /// </summary>
        private void VersionMismatchConfirmationHandler()
        {
            Application.Quit();
        }

        private IEnumerator KillMeSoftly()
        {
            List<int[]> garbage = new List<int[]>();

            // allocate arrays until device gets cleaned by OS
            while (true)
            {
                var dwords = new int[2048 * 2048 * 2];
                garbage.Add(dwords);
                yield return new WaitForSeconds(0.1f);
            }
            // ReSharper disable once IteratorNeverReturns
        }

        /// <summary>
        /// Opens a confirm popup where No just dismisses it and Yes quits through
        /// ConfirmQuitRequestButtonHandler.
        /// </summary>
        public void SettingQuitConfirmationPopup()
        {
            GenericPopup popup = GenericPopup.OpenPopup(Strings.Get(StringID.GENERAL_BTN_EXIT), Strings.Get(StringID.MESSAGE_DESC_LEAVE_GAME), EPopupType.Confirm);
            popup.SetDismissText(Strings.Get(StringID.GENERAL_BTN_NO));
            popup.SetConfirmAction(this.ConfirmQuitRequestButtonHandler, Strings.Get(StringID.GENERAL_BTN_YES));
        }

        private void ConfirmQuitRequestButtonHandler()
        {
            Application.Quit();
        }

        /// <summary>
        /// The sound context is set and the header is made active before the state change, so the
        /// WardRobe enter hook runs with the header visible.
        /// </summary>
        private void LockerButtonHandler()
        {
            SoundManager.Instance.SetContextState(ContextState.Wardrobe);
            _menuSkeleton.Header.gameObject.SetActive(true);
            this.ChangeState(EMenuState.WardRobe);
        }

        /// <summary>
        /// Shows the WIP body and passes LockerButtonHandler to ShowWip.
        /// </summary>
        private void StatisticsButtonHandler()
        {
            ShowWip(LockerButtonHandler);
        }

        /// <summary>
        /// Same as the statistics button: shows the WIP body with LockerButtonHandler.
        /// </summary>
        private void CostumesButtonHandler()
        {
            ShowWip(LockerButtonHandler);
        }

        #endregion

        /// <summary>
        /// Before logout, this closes everything that could outlive the session. It stops profile
        /// loading, hides the pack-opening panel and missions body, cancels matchmaking, closes the
        /// social, prompt, zoom and reward overlays, re-enables the header back button, and
        /// destroys the hand and textbox objects. Each step is guarded by a null or state check, so
        /// logout works from any state, even with UI that is only partly built.
        /// </summary>
        protected override void OnWillLogout()
        {
            base.OnWillLogout();
            this.StopLoadUserCoroutine();

            if (_currentState == EMenuState.CardPackOpening)
            {
                _boosterOpeningPanel.gameObject.SetActive(false);
            }

            this.RevokeInfoPopup();

            if (this._animatedIntroduction != null)
            {
                this.StopAnimatedIntroductionProcess();
            }

            if (this._missionsBody != null)
            {
                this._missionsBody.gameObject.SetActive(false);
            }

            if (this._matchmakingClient != null)
            {
                // Passing null sender and args reuses the cancel handler's full cleanup path.
                this.MatchmakingCancelledHandler(null, null);
            }

            if (this._socialUi != null && this._socialUi.IsOpened)
            {
                this._socialUi.Close();
            }

            if (this._promptTextPopup != null && this._promptTextPopup.IsDisplayed)
            {
                this._promptTextPopup.Revoke();
            }

            if (_mainMenuBody != null)
            {
                _mainMenuBody.OnConnectionLost();
            }

            if (_cardZoomModule != null && _cardZoomModule.IsOpened)
            {
                // The zoom module is closed through the overlay handler, so it follows the same
                // path as a user clicking the overlay.
                CardZoomOverlayClickedHandler();
            }

            if (_rewardModule != null && _rewardModule.IsDisplayed)
            {
                _rewardModule.Undisplay();
            }

            if (_menuSkeleton != null)
            {
                _menuSkeleton.Header.SetBackButtonInteractable(true);
            }

            this.DestroyMovingHand();
            this.DestroyPressingHand();
            this.DestroyTextbox();
        }

        /// <summary>
        /// After the base class stops the versus flow, the menu skeleton is reactivated.
        /// </summary>
        protected override void StopVersusFlow()
        {
            base.StopVersusFlow();

            if (_menuSkeleton != null)
            {
                _menuSkeleton.gameObject.SetActive(true);
            }
        }

        #region Retrieve From Server

        #region GameConfig

        /// <summary>
        /// Runs once: it unsubscribes itself from the config service, then refreshes the currency
        /// button from the loaded config.
        /// </summary>
        private void GameConfigRetrievedHandler(object sender, EventArgs e)
        {
            GameConfigService service = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.GAMECFG) as GameConfigService;
            if (service != null)
            {
                service.RetrieveGameConfigCompleted -= this.GameConfigRetrievedHandler;
            }

            _shopColumn.UpdateGameCurrencyButton();
        }

        #endregion

        #region Season Info

        /// <summary>
        /// Args that are not SeasonInfos change no data, but the handler still unsubscribes. When
        /// present, the season number is stored on the profile, and the end date is kept and passed
        /// to the play-mode column.
        /// </summary>
        private void SeasonInfoLoadedHandler(object sender, EventArgs e)
        {
            SeasonInfos info = e as SeasonInfos;
            if (info != null)
            {
                NodeProfile.SetSeasonNumber(info.value);
                _seasonEndDate = info.endDate;

                _playModeSelectorColumn.SetSeasonEnd(_seasonEndDate);
            }

            SeasonService service = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.SEASON) as SeasonService;
            if (service != null)
            {
                service.GetCurrentSeasonInfosCompleted -= this.SeasonInfoLoadedHandler;
            }
        }

        /// <summary>
        /// Nothing happens until the tutorial has been finished once. A failure is only logged. The
        /// initial season reset shows nothing. Any other reset shows the rank popup with the
        /// previous rank, stars and position. Its dismiss opens the reward popup, whose click in
        /// turn opens the new-season popup.
        /// </summary>
        private void SeasonResetHandler(object sender, NodeProfileEventArgs nodeProfileEventArgs)
        {
            if (Menu.ClientProfileSession.HasFinishedTutorialOnce == false)
            {
                return;
            }

            if (nodeProfileEventArgs.success)
            {
                // The data is kept in a field because the later popups in the chain read it. The
                // cast requires successful args to be SeasonResetData; any other type throws
                // InvalidCastException.
                _seasonResetData = (SeasonResetData)nodeProfileEventArgs;
                if (_seasonResetData.IsInitialSeasonReset)
                {
                    //Initial season - do nothing
                    return;
                }

                string rank = _seasonResetData.PreviousSeasonRank == 0 ? Strings.Get(StringID.GENERAL_DESC_ELITE_RANK) : _seasonResetData.PreviousSeasonRank.ToString();
                // Players who played last season get the formatted end-of-season text, with three
                // empty strings filling the first format slots and their previous rank after them.
                // Everyone else gets the generic season-reset message.
                string message = _seasonResetData.PlayedPreviousSeason
                    ? Strings.GetFormat(StringID.MAIN_MENU_DESC_SEASON_END, string.Empty, string.Empty, string.Empty, _seasonResetData.PreviousSeasonRank)
                    : Strings.Get(StringID.MAIN_SCREEN_POPUP_SEASONRESET);

                this._rankPopup.Display(Strings.Get(StringID.MAIN_MENU_TITLE_SEASON_END),
                                        message,
                                  _seasonResetData.PreviousSeasonRank,
                                  _seasonResetData.PreviousSeasonStars,
                                  _seasonResetData.PreviousSeasonPosition);

                // Dismissing the rank popup hands the stored rewards list to
                // OpenSeasonResetRewardPopup.
                this._rankPopup.SetDismissAction(delegate
                {
                    OpenSeasonResetRewardPopup(_seasonResetData.RewardsList);
                });
            }
            else
            {
                Debug.LogError("MenuUIManager :: SeasonResetHandler - An error occurs: " + nodeProfileEventArgs.errorMessage);
            }
        }

        /// <summary>
        /// A null or empty rewards list ends the chain here, so the season-start popup is not shown
        /// either. The title and description come from a task id derived from the profile's
        /// LastSeasonRank.
        /// </summary>
        private void OpenSeasonResetRewardPopup(List<RewardParameters> rewardsList)
        {
            if (rewardsList != null && rewardsList.Count > 0)
            {
                int taskID = RewardManager.GetSeasonResetId(Menu.ClientProfileSession.LastSeasonRank);
                string title = Strings.GetLocalizedRewardScreenTitle(taskID);
                string description = Strings.GetLocalizedTaskDescription(taskID);

                _rewardModule.Display(title, description, rewardsList);

                // Clicking the reward module undisplays it and passes OpenSeasonStartPopup as the
                // callback for when it finishes.
                _rewardModule.SetClickAction(delegate
                {
                    _rewardModule.Undisplay(OpenSeasonStartPopup);
                });
            }
        }

        /// <summary>
        /// Open the popup with the new rank.
        /// </summary>
        private void OpenSeasonStartPopup()
        {
            // Rank 15 has its own string; any other rank fills the generic one. For example, a new
            // rank of 12 formats MAIN_MENU_DESC_SEASON_START_RANK_X with 12. Stars and position
            // are passed as 0.
            string message = _seasonResetData.NewSeasonRank == 15 ? Strings.Get(StringID.MAIN_MENU_DESC_SEASON_START_RANK_15) :
                                                                    Strings.GetFormat(StringID.MAIN_MENU_DESC_SEASON_START_RANK_X, _seasonResetData.NewSeasonRank);

            this._rankPopup.Display(Strings.Get(StringID.MAIN_MENU_TITLE_NEW_SEASON_START), message, _seasonResetData.NewSeasonRank, 0, 0);
        }

        #endregion

        #region Nickname

        /// <summary>
        /// Both validation handlers send the prompt's current text. They differ only in the
        /// completion handler passed along.
        /// </summary>
        private void ChooseFirstNicknameValidationButtonHandler()
        {
            RequestChangeUsernameProfileCommand(_promptTextPopup.InputValue, FirstProfileNicknameChosenHandler);
        }

        private void ChangeNicknameValidationButtonHandler()
        {
            RequestChangeUsernameProfileCommand(_promptTextPopup.InputValue, ProfileNicknameChangedHandler);
        }

        /// <summary>
        /// Wraps the name in a profile command and sends it through the session. The handler runs
        /// when the session answers.
        /// </summary>
        private void RequestChangeUsernameProfileCommand(string username, EventHandler<NodeProfileEventArgs> handler)
        {
            ChangeUsernameProfileCommand command = new ChangeUsernameProfileCommand() { Username = username };
            Menu.ClientProfileSession.RequestProfileCommand(command, handler);
        }

        /// <summary>
        /// On the first successful nickname, the onboarding counter goes from 0 to 1. If the main
        /// menu is showing, the next onboarding step is checked. The normal rename handling then
        /// runs for both success and failure, so errors still reach the profanity popup.
        /// </summary>
        private void FirstProfileNicknameChosenHandler(object sender, NodeProfileEventArgs args)
        {
            if (args.success && Menu.ClientProfileSession.MainMenuOnboarding == 0)
            {
                Menu.ClientProfileSession.MainMenuOnboarding++;
                if (_currentState == EMenuState.MainMenu)
                    this.CheckMainMenuOnboarding();
            }

            ProfileNicknameChangedHandler(sender, args);
        }

        /// <summary>
        /// On success, the name is updated in the main menu column and, when the social UI exists,
        /// as the local gamertag.
        /// </summary>
        private void ProfileNicknameChangedHandler(object sender, NodeProfileEventArgs args)
        {
            if (args.success)
            {
                _mainMenuColumn.SetPlayerName(Menu.ClientProfileSession.Username);
                if (_socialUi != null)
                {
                    _socialUi.ChangeLocalGamertag(Menu.ClientProfileSession.Profile.gamertag.ToString());
                }
            }
            else
            {
                // Failures are logged. Only the one error code checked below shows a popup; every
                // other error is only logged.
                Debug.LogErrorFormat("Unable to change nickname: error {0} -> {1}", args.errorCode, args.errorMessage);
                if (args.errorCode == 0x2000104)
                {
                    //profanity check problem
                    var popup = GenericPopup.OpenPopup(
                        Strings.Get(StringID.MESSAGE_ERROR_TITLE_PROFANITY_CHECK),
                        Strings.Get(StringID.MESSAGE_ERROR_DESC_PROFANITY_CHECK),
                        EPopupType.Alert);

                    // The OK button reopens a nickname prompt, so the player can enter another
                    // name.
                    popup.SetDismissAction(ProfileNicknameInvalidPopupButtonHandler, Strings.Get(StringID.GENERAL_BTN_OK));
                }
            }
        }

        /// <summary>
        /// While onboarding is still 0 (no first nickname accepted), the first-nickname prompt
        /// reopens; otherwise the change-nickname prompt reopens.
        /// </summary>
        private void ProfileNicknameInvalidPopupButtonHandler()
        {
            if (Menu.ClientProfileSession.MainMenuOnboarding == 0)
            {
                DisplayChooseFirstNicknamePopup();
            }
            else
            {
                DisplayChangeNicknamePopup();
            }
        }

        #endregion


        #endregion

        /// <summary>
        /// After the last generic popup closes, unused assets are unloaded and a collection is
        /// forced to reclaim their memory.
        /// </summary>
        private void LastGenericPopupUpClosedHandler()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        #region Login Page

        /// <summary>
        /// Auto-login runs only if data was saved. On mobile, an anonymous entry clears the fields
        /// and logs in anonymously, and a Playground entry starts Playground login. Elsewhere, it
        /// needs both a non-empty mail address and a non-empty password. In every other case, the
        /// panel waits for manual input.
        /// </summary>
        private void InitLogin()
        {
            var loginData = AutoLogin.GetAutoLoginData();
            if (loginData != null)
            {
                if (Globals.IsRunningOnMobile())
                {
                    if (loginData.UseAnonymous)
                    {
                        _loginPanel.UsernameFieldContent = string.Empty;
                        _loginPanel.PasswordFieldContent = string.Empty;
                        this.SendAnonymousLoginInfos();
                    }
                    else if (loginData.UsePlayground)
                    {
                        this.LoginWithPlayground(false, this.playgroundLoginDoneHandler);
                    }
                }
                else if (!string.IsNullOrEmpty(loginData.MailAddress) && !string.IsNullOrEmpty(loginData.Password))
                {
                    _loginPanel.UsernameFieldContent = loginData.MailAddress;
                    _loginPanel.PasswordFieldContent = loginData.Password;
                    this.SendRegularLoginInfos();
                }
            }
        }

        #region Playground

        /// <summary>
        /// When the connection is down, this drops the Playground data listener that the Facebook
        /// migration path adds, and shows a no-network error instead of starting login.
        /// </summary>
        private void LoginWithPlayground(bool useFacebookOnly, MsdkHandler.delegate_PlaygroundLoginDone action)
        {
            if (Connection.IsDown)
            {
                MsdkHandler.Instance.PlaygroundDataChanged -= playgroundDataChangedHandler;
                GenericPopup.OpenPopupError(Strings.Get(StringID.ERROR_MSG_NO_NETWORK_CONNECTION));
            }
            else
                MsdkHandler.Instance.LoginToPlayground(useFacebookOnly, action);
        }

        #endregion

        /// <summary>
        /// Accounts that never finished the tutorial go to the tutorial flow; debug builds first
        /// ask whether to skip it. Accounts that have finished it go straight to the main menu
        /// flow.
        /// </summary>
        private void OnLoggedIn()
        {
            if (!Menu.ClientProfileSession.HasFinishedTutorialOnce)
            {
                if (BuildInfo.isDebug)
                {
                    var popup = GenericPopup.OpenPopup("Skip Tuto?", "Would you like to skip the tutorial for this account? (Neither tutorial nor menu instructions will be displayed back after login for this account)", EPopupType.Confirm);
                    popup.SetDismissAction(this.InitTutorialFlow, "No, thanks!");
                    popup.SetConfirmAction(this.SendSkipTutorialProfileCommand, "Skip tutorial!");
                }
                else
                {
                    this.InitTutorialFlow();
                }
            }
            else
            {
                this.InitMainMenuFlow();
            }
        }

        /// <summary>
        /// The debug flag is checked again here, so this does nothing in a release build.
        /// </summary>
        private void SendSkipTutorialProfileCommand()
        {
            if (BuildInfo.isDebug)
            {
                Menu.ClientProfileSession.SkipOnboarding();
                this.InitMainMenuFlow();
            }
        }

        #endregion

        /// <summary>
        /// When offline, this runs the connection-lost handler and stops. When not logged in and
        /// auto-login is allowed, it enters Login and tries auto-login. LoggedIn is read again
        /// afterwards rather than reused, so a session already logged in goes on to the post-login
        /// flow.
        /// </summary>
        private void CheckLogin()
        {
            if (Connection.IsDown)
            {
                this.ConnectionLostHandler(null, null);
                return;
            }

            if (Menu.ClientProfileSession.LoggedIn == false && Menu.ClientProfileSession.PreventAutoLogin == false && !DebugConstants.SkipAutoLogin)
            {
                this.ChangeState(EMenuState.Login);
                this.InitLogin();
            }

            if (Menu.ClientProfileSession.LoggedIn)
            {
                this.OnLoggedIn();
            }
        }

        /// <summary>
        /// The skeleton is hidden so only the login panel shows.
        /// </summary>
        private void OnEnterLoginState()
        {
            this.ShowLoginPanel();
            _menuSkeleton.gameObject.SetActive(false);
        }

        #region Login Panel

        /// <summary>
        /// Resets the panel to normal login mode before showing it, and hides the loading
        /// indicator.
        /// </summary>
        private void ShowLoginPanel()
        {
            _loginPanel.UseAutoLoginWithFacebookOnly = false;
            _loginPanel.MigrationMode = false;
            _loginPanel.Show();
            this.ShowLoading(false);
        }

        /// <summary>
        /// Asks the policies client to retrieve policy data, then opens the EULA popup, whose close
        /// button performs the anonymous login. If the prefab fails to load, a generic error popup
        /// opens instead.
        /// </summary>
        private void ShowEulaPopup()
        {
            var projLine = (OnlineServiceLocator.GetOnlineService(OnlineServiceKey.PC) as PoliciesClient);

            if (projLine != null)
            {
                projLine.Retrieve("US");
            }

            var prefEULA = AssetLoadingUtilities.LoadMenuPrefab<EulaPopup>(EMenuPrefab.EULAPopUp);
            if (prefEULA != null)
            {
                EulaPopup goEULA = GameObject.Instantiate(prefEULA);
                goEULA.CloseButton.onClick.AddListener(this.DoAnonymousLogin);
            }
            else
            {
                GenericPopup.OpenPopupError(Strings.Get(StringID.MESSAGE_DESC_ERROR));
            }
        }

        /// <summary>
        /// Accepts the policies, then saves anonymous credentials so that InitLogin on a later
        /// mobile launch takes the anonymous branch, then logs in.
        /// </summary>
        private void DoAnonymousLogin()
        {
            var projLine = (OnlineServiceLocator.GetOnlineService(OnlineServiceKey.PC) as PoliciesClient);
            if (projLine != null)
            {
                projLine.Accept();
            }

            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            AutoLogin.SaveCredentials(new LoginInfos()
            {
                UseAnonymous = true,
                UsePlayground = false,
                MailAddress = string.Empty,
                Password = string.Empty
            });
            this.SendAnonymousLoginInfos();
        }

        /// <summary>
        /// In migration mode, Facebook and Playground are both logged out first, and completion
        /// goes to the migration handler. Normal mode uses the regular login handler.
        /// </summary>
        private void LoginPanelUplayButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            if (_loginPanel.MigrationMode)
            {
                MsdkHandler.Instance.LogoutFromFacebook();
                MsdkHandler.Instance.LogoutFromPlayground();
                LoginWithPlayground(false, this.playgroundMigrationDoneHandler);
            }
            else
            {
                LoginWithPlayground(false, this.playgroundLoginDoneHandler);
            }
        }


        /// <summary>
        /// This is the Facebook-only variant. In migration mode, the Playground session is kept for
        /// anonymous users, and the data-changed listener is attached before login starts.
        /// </summary>
        private void LoginPanelFacebookButtonHandler()
        {
            Debug.Log("FB_MIGRATION_TEST [6] LoginPanelFacebookButtonHandler");
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            if (_loginPanel.MigrationMode)
            {
                Debug.Log("FB_MIGRATION_TEST [7] LoginPanelFacebookButtonHandler");
                MsdkHandler.Instance.LogoutFromFacebook();
                if (!VallaraSession.MainInstance.IsAnonymous)
                {
                    MsdkHandler.Instance.LogoutFromPlayground();
                }

                MsdkHandler.Instance.PlaygroundDataChanged += this.playgroundDataChangedHandler;
                LoginWithPlayground(true, this.playgroundMigrationDoneHandler);
            }
            else
            {
                LoginWithPlayground(true, this.playgroundLoginDoneHandler);
            }
        }

        /// <summary>
        /// Migration mode sends the migration details instead of a regular login.
        /// </summary>
        private void LoginPanelLoginButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            if (_loginPanel.MigrationMode)
            {
                SendMigrationInfos();
            }
            else
            {
                SendRegularLoginInfos();
            }
        }
        #endregion
    }
}
