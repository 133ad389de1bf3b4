using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.Mono.Menus.Modules;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Mono.Menus
{
    public partial class MenuUIManager : MenuManagerBase
    {
        #region Play Modes

        private void PrepareGameLaunch()
        {
            CharacterClassType playerClass;
            CharacterClassType opponentClass;

            switch (Menu.CurrentGameMode)
            {
                case GameMode.BasicPractice:
                case GameMode.RandomPractice:
                case GameMode.DailyQuest:
                {
                    var dckMngr = DeckManager.Default;

                    playerClass = dckMngr.LocalPlayerDeck.Class;
                    opponentClass = dckMngr.AiDeck.Class;

                    if (Config.getCurrent().debugSoloInLocal)
                    {
                        Menu.InitializeGameBasedOnExecMode();
                        SendLocalPlayerSelectedDeck();

                        Menu.SetBotCharacterClass(opponentClass);
                        SendBotSelectedDeck();
                        Menu.OpponentDeckId = DeckManager.Default.AiDeck.Id.ToString();

                        Menu.OpponentType = "bot";
                        DisplayVersusPanelForGame(playerClass, opponentClass);
                        return;
                    }
                }
                    break;

                default:
                {
                    var deckSelector = _classSelectorColumn.GetActiveDeckSelector();
                    DeckManager.Default.SetSelectedDeck(deckSelector.SelectedDeck);
                    playerClass = deckSelector.SelectedDeck.Class;
                    opponentClass = CharacterClassType.Any;
                }
                    break;
            }

            SoundManager.Instance.SetContextState(ContextState.Matchmaking);

            ShowLoading(true);
            if (Menu.CurrentGameMode == GameMode.RankedFight || Menu.CurrentGameMode == GameMode.UnrankedFight)
            {
                ShowLoadingMessage(Strings.Get(StringID.MATCHMAKING_SCREEN_TITLE));
            }
            ShowLoadingBackButton(true);

            RegisterLoadingBackButtonClickedEvent(MatchmakingBackButtonHandler);

            MsdkHandler.Instance.PushAndroidBackKeyListner(MatchmakingBackButtonHandler);

            _menuSkeleton.gameObject.SetActive(false);

#if !UNITY_IPHONE
            #region Init Server / Matchmaking info

            _matchmakingClient = new MatchmakingClient();

            _matchmakingClient.MatchFound += MatchFoundHandler;
            _matchmakingClient.GameReady += GameReadyHandler;
            _matchmakingClient.MatchNotFound += MatchNotFoundHandler;
            _matchmakingClient.MatchmakingCancelled += MatchmakingCancelledHandler;
            
            _matchmakingClient.ServerInPremaintenance += ServerInPremaintenanceHandler;
            _matchmakingClient.NoProfileServer += NoProfileServerHandler;
            _matchmakingClient.NoGameServer += NoGameServerHandler;

            _matchmakingClient.Init(Menu.CurrentGameMode, playerClass, opponentClass);

            #endregion

            Globals.ApplicationSupervisor.ApplicationPaused += PauseHandler;
#endif
        }

#if !UNITY_IPHONE
        private void MatchFoundHandler(object sender, MatchInfo matchInfo)
        {
            InitVersus(matchInfo);

            Menu.OpponentDeckId = matchInfo.OpponentDeckId;
            Menu.OpponentType = matchInfo.OpponentType;

            Menu.ClientProfileSession.Profile.UpdateStatus(UserStatus.InGame);

            MsdkHandler.Instance.PopAllAndroidBackKeyListnersAndDisable();
        }

        private void DisposeMatchmakingClient(bool back)
        {
            if (back)
            {
                BackFromMatchmaking();
            }

            if (_matchmakingClient != null)
            {
                _matchmakingClient.Dispose();
                _matchmakingClient = null;
            }

            Globals.ApplicationSupervisor.ApplicationPaused -= PauseHandler;
        }
        
        private void GameReadyHandler(object sender, EventArgs e)
        {
            DisposeMatchmakingClient(false);

            ShowLoading(false);
            DisplayVersusScreen(true);
        }

        private void MatchNotFoundHandler(object sender, EventArgs e)
        {
            DisposeMatchmakingClient(true);

            GenericPopup.OpenPopup(Strings.Get(StringID.MATCHMAKING_SCREEN_TITLE),
                Strings.Get(StringID.MATCHMAKING_POPUP_NOMATCH), EPopupType.Alert);
            Menu.ClientProfileSession.Profile.UpdateStatus(UserStatus.Online);
        }
        
        private void ServerInPremaintenanceHandler(object sender, EventArgs e)
        {
            DisposeMatchmakingClient(true);

            GenericPopup.OpenPopup(
                Strings.Get(StringID.MATCHMAKING_SCREEN_TITLE),
                Strings.Get(StringID.MESSAGE_WARNING_DESC_MAITENANCE_MODE),
                EPopupType.Alert);
            Menu.ClientProfileSession.Profile.UpdateStatus(UserStatus.Online);
        }

        private void NoProfileServerHandler(object sender, EventArgs e)
        {
            DisposeMatchmakingClient(true);

            GenericPopup.OpenPopup(Strings.Get(StringID.MATCHMAKING_SCREEN_TITLE),
                "There is no profile server available to handle this request.", EPopupType.Alert);
            Menu.ClientProfileSession.Profile.UpdateStatus(UserStatus.Online);
        }

        private void NoGameServerHandler(object sender, EventArgs e)
        {
            DisposeMatchmakingClient(true);

            GenericPopup.OpenPopup(Strings.Get(StringID.MATCHMAKING_SCREEN_TITLE),
                "There is no game server available to handle this request.", EPopupType.Alert);
            Menu.ClientProfileSession.Profile.UpdateStatus(UserStatus.Online);
        }

        private void MatchmakingBackButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);

            ShowLoadingBackButton(false);
            ShowLoadingMessage(Strings.Get(StringID.MATCHMAKING_SCREEN_CANCELLING));

            if (_matchmakingClient != null)
            {
                _matchmakingClient.StartCancel();
                Menu.ClientProfileSession.Profile.UpdateStatus(UserStatus.Online);

                MsdkHandler.Instance.PopAndroidBackKeyListner();
            }
            else
            {
                BackFromMatchmaking();
            }
        }

        private void MatchmakingCancelledHandler(object sender, EventArgs e)
        {
            DisposeMatchmakingClient(true);
            Menu.ClientProfileSession.Profile.UpdateStatus(UserStatus.Online);
        }

        private void BackFromMatchmaking()
        {
            ShowLoading(false);
            _menuSkeleton.gameObject.SetActive(true);
        }

        private void SendLocalPlayerSelectedDeck()
        {
            var sender = Menu.DetermineHostedPlayer();
            var deckId = DeckManager.Default.LocalPlayerDeck.Id;
            var selectDeckCommand = new SelectDeckCommand { Sender = sender, Receiver = ActorType.Server, DeckId = deckId };
            NetworkGatewayManager.Default.Send(selectDeckCommand);
        }

        private void SendBotSelectedDeck()
        {
            var sender = Menu.GetAiPlayer();
            var deckId = DeckManager.Default.AiDeck.Id;
            var selectDeckCommand = new SelectDeckCommand { Sender = sender, Receiver = ActorType.Server, DeckId = deckId };
            NetworkGatewayManager.Default.Send(selectDeckCommand);
        }

        private void DisplayVersusPanelForGame(CharacterClassType playerClass, CharacterClassType opponentClass)
        {
            MatchInfo matchInfo = new MatchInfo
            {
                LocalPlayerName = Menu.ClientProfileSession.Username,
                LocalPlayerCharacterClass = playerClass,

                OpponentName = "Big Bad Rabbid",
                OpponentCharacterClass = opponentClass,
                OpponentDeckId = Menu.OpponentDeckId,
                OpponentType = Menu.OpponentType,

                IsTutorial = false
            };

            Menu.ClientProfileSession.Profile.UpdateStatus(UserStatus.InGame);

            DisplaySoloVersusPanel(matchInfo, true);
        }
#endif

        private void ShowChooseClassScreen(string title, ExecMode em, GameMode gameMode, UnityAction callback)
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            Menu.SetExecMode(em);
            Menu.SetGameMode(gameMode);

            _menuSkeleton.Header.gameObject.SetActive(true);

            SetHeaderTitle(title);
            SetColumn(_classSelectorColumn);
            _classSelectorColumn.SetSelectorMode(ClassSelectorColumn.ClassSelectorMode.Deck);
            ShowClassInfoBody(callback);
        }

        private void BackFromOpponentInfo()
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);

            _classSelectorColumn.ClassSelector.CheckClassValidities();
            _classSelectorColumn.SetSelectorMode(ClassSelectorColumn.ClassSelectorMode.Deck);
            ShowClassInfoBody(ClassInfoFightButtonHandler, DeckManager.Default.LocalPlayerDeck.Class);
            _classInfoBody.ActivateRankedPvpZone(false);
            SetHeaderTitle(Strings.Get(StringID.SOLO_SCREEN_TITLE));
        }

        private void ShowClassInfoBody(UnityAction callback)
        {
            ShowClassInfoBody(callback, CharacterClassType.None);
        }

        private void ShowClassInfoBody(UnityAction callback, CharacterClassType previousSelection)
        {
            SetBody(_classInfoBody);
            SetBackAction(BackToPlayModeSelector);

            if (previousSelection == CharacterClassType.None)
            {
                var defaultDeck = Menu.ClientProfileSession.LastUsedDeck;

                if (defaultDeck != null)
                {
                    previousSelection = defaultDeck.Class;
                }
            }

            if (previousSelection == CharacterClassType.None)
            {
                _classSelectorColumn.ClassSelector.SelectDefaultButton();
            }
            else
            {
                _classSelectorColumn.UnselectClass();
                _classSelectorColumn.SelectClass(previousSelection);
            }

            _classInfoBody.SetFightAction(callback);
        }

        private void BackToPlayModeSelector()
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);

            _playModeSelectorColumn.UnselectAllButtons();
            OnEnterPlayModeSelectionState();
        }

        #endregion

        #region Tutorial methods

        private void InitTutorialFlow()
        {
            ChangeState(EMenuState.Tutorial);
        }

        private void OnEnterTutorialState()
        {
            _loginPanel.Hide();
            _menuSkeleton.gameObject.SetActive(false);

            bool isFirstGame = Menu.ClientProfileSession.LastSuccessfulMission == 0;

            ShowLoading(isFirstGame);

            if (isFirstGame)
            {
                AssetBundleManager.LoadAssetBundle(EAssetBundle.introduction, IntroductionAssetBundleLoaded);
            }
            else
            {
                LaunchTutorial();
            }
        }

        private void IntroductionAssetBundleLoaded(LoadAssetBundleCallbackArgs args)
        {
            ShowLoading(false);
            MsdkHandler.Instance.DisableAndroidBackKey();

            var prefab = AssetLoadingUtilities.LoadAnimatedStoryboardPrefab();

            _animatedIntroduction = Instantiate(prefab);
            _animatedIntroduction.StartDisplay(LaunchTutorial);
        }

        private void StopAnimatedIntroductionProcess()
        {
            DestroyImmediate(_animatedIntroduction.gameObject);
            _animatedIntroduction = null;
            AssetBundleManager.UnloadAssetBundle(EAssetBundle.introduction);
        }

        private void LaunchTutorial()
        {
            if (_animatedIntroduction != null)
            {
                StopAnimatedIntroductionProcess();
            }

            Menu.SetExecMode(ExecMode.Tutorial);
            Menu.SetGameMode(GameMode.Tutorial);

            Menu.InitializeGameBasedOnExecMode();
            DisplayVersusPanelForTutorial();
        }

        #endregion

        #region Shop methods

        private void ShopButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            ChangeState(EMenuState.Shop);
        }

        private void OnEnterShopState()
        {
            SoundManager.Instance.SetContextState(ContextState.Shop);

            _menuSkeleton.Header.gameObject.SetActive(true);
            _menuSkeleton.EnableFrontToys(false);

            SetColumn(_shopColumn);
            SetBackAction(BackToMainMenu);
            SetCardPackBody();

            _shopColumn.SelectDefaultButton();

            CheckShopOnboarding();
        }

        private void OnLeaveShopState()
        {
            _menuSkeleton.EnableFrontToys(true);
        }

        private void CheckShopOnboarding()
        {
            if (Menu.ClientProfileSession.MainMenuOnboarding == 4)
            {
                int cardPackPrice = GetCardPackPrice();

                if (cardPackPrice != -1 && Menu.ClientProfileSession.Currency >= cardPackPrice)
                {
                    _menuSkeleton.Header.SetBackButtonInteractable(false);
                    _shopColumn.DisableAllButtonsButCardPack();

                    _shopCardPackBody.BuyButtonClicked.AddListener(FirstShopCardPackBuyButtonHandler);
                    _shopCardPackBody.ActivateBuyButtonGlow(true);
                    _shopCardPackBody.EnablePlusButton(false);
                    _shopCardPackBody.ResetCardPackCount();

                    ShowPressingHandOnButton(_shopCardPackBody.BuyButton);
                }
                else
                {
                    Debug.LogErrorFormat("Shop Onboarding - Not enough coins ({0}) or cannot get the pack price ({1})! Skipping this step...", Menu.ClientProfileSession.Currency.ToString(), cardPackPrice.ToString());
                    DestroyPressingHand();
                    Menu.ClientProfileSession.MainMenuOnboarding++;
                    InitSocialUi();
                    Menu.AchievmentManager.RegisterForSocialEvents(_socialUi);
                }
            }
        }

        private void ShopCardPackButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            SetCardPackBody();
        }

        private void ShopCostumeButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            SetShopBody(_shopCostumeBody, Strings.Get(StringID.SHOP_BTN_CARD_COSTUMES));
        }

        private void ShopGameCurrencyButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (_currentState != EMenuState.Shop)
            {
                ChangeState(EMenuState.Shop);
            }

            OpenShopGameCurrencyBody();
        }

        private void PurchaseStartedHandler()
        {
            _infoPopup = GenericPopup.OpenProcessingPopup();
        }

        private void PurchaseCompletedHandler()
        {
            if (_infoPopup != null)
            {
                _infoPopup.Revoke();
            }

#if !BYPASS_ACCOUNT_ASSOCIATION
            if (VallaraSession.MainInstance.IsAnonymous && PlayerPrefs.GetInt("FirstAnonymousPurchase") == 0)
            {
                var popup = GenericPopup.OpenPopup(Strings.Get(StringID.SETTINGS_TITLE_ACCOUNT), Strings.Get(StringID.LOGIN_MSG_LOGIN_ADVICE), EPopupType.Confirm);
                popup.SetDismissText(Strings.Get(StringID.LOGIN_BTN_LOGIN_LATER));
                popup.SetConfirmAction(RegularMigrationRequestedHandler, Strings.Get(StringID.LOGIN_BTN_LOGIN_CREATE));

                PlayerPrefs.SetInt("FirstAnonymousPurchase", 1);
            }
#endif
            
            RefreshMainMenu();
        }

        private void PurchaseErrorHandler(string message, msdk_TransactionStatus status)
        {
            if (_infoPopup != null)
            {
                _infoPopup.Revoke();
            }

            if (status != msdk_TransactionStatus.TS_INTERUPTED)
            {
                GenericPopup.OpenPopupError(message);
            }
        }

        private void FirstShopCardPackBuyButtonHandler()
        {
            _shopCardPackBody.BuyButtonClicked.RemoveListener(FirstShopCardPackBuyButtonHandler);
            _shopCardPackBody.ActivateBuyButtonGlow(false);
            _shopCardPackBody.EnablePlusButton(true);
            DestroyPressingHand();
        }

        private void ShopCardPackBuyButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            int price = _shopCardPackBody.TotalPrice;

            if (price == -1)
            {
                GenericPopup.OpenPopup(Strings.Get(StringID.SHOP_POPUP_TITLE), Strings.Get(StringID.MESSAGE_DESC_ERROR), EPopupType.Alert);
                return;
            }

            if (Menu.ClientProfileSession.Currency >= price)
            {
                Menu.ClientProfileSession.RequestProfileCommand(new SecondaryTradeProfileCommand { TradeId = "5000", Count = _shopCardPackBody.CurrentPackCount }, PackBoughtCompletedHandler);
                _infoPopup = GenericPopup.OpenProcessingPopup();
            }
            else
            {
                var popup = GenericPopup.OpenPopup(Strings.Get(StringID.SHOP_POPUP_TITLE), Strings.Get(StringID.SHOP_DESC_NOT_ENOUGH_CURRENCY), EPopupType.Confirm);
                popup.SetConfirmAction(OpenShopGameCurrencyBody, Strings.Get(StringID.SHOP_BTN_BUY_GOLD));
            }
        }

        private void PackBoughtCompletedHandler(object sender, NodeProfileEventArgs args)
        {
            RevokeInfoPopup();

            if (args.success)
            {
                var popup = GenericPopup.OpenPopup(Strings.Get(StringID.SHOP_POPUP_TITLE), Strings.Get(StringID.SHOP_DESC_PACK_BOUGHT), EPopupType.Confirm);
                popup.SetDismissText(Strings.Get(StringID.GENERAL_BTN_OK));

                UnityAction confirmAction = PackBoughtPopupOpenButtonHandler;

                if (!Menu.ClientProfileSession.HasOpenedOneCardPack)
                {
                    confirmAction = FirstPackBoughtPopupOpenButtonHandler;
                    popup.EnableDismissButton(false);
                    popup.ActivateConfirmButtonGlow();
                    ShowPressingHandOnButton(popup.ConfirmButton);
                }

                popup.SetConfirmAction(confirmAction, Strings.Get(StringID.SHOP_BTN_OPEN));
                RefreshMainMenu();
            }
            else
            {
                Debug.LogErrorFormat("Code: {0} - Message: {1}", args.errorCode.ToString(), args.errorMessage);
                GenericPopup.OpenPopupError(Strings.Get(StringID.MESSAGE_DESC_ERROR) + args.errorMessage);
            }
        }

        private void FirstPackBoughtPopupOpenButtonHandler()
        {
            _menuSkeleton.Header.SetBackButtonInteractable(true);
            _shopColumn.EnableAllButtons(true);
            DestroyPressingHand();
            PackBoughtPopupOpenButtonHandler();
        }

        private void PackBoughtPopupOpenButtonHandler()
        {
            ChangeState(EMenuState.CardPackOpening);
        }

        private void OpenShopGameCurrencyBody()
        {
            SetShopBody(_shopGameCurrencyBody, Strings.Get(StringID.SHOP_BTN_COIN));
            _shopColumn.SelectCurrencyShopButton();
            Menu.ClientProfileSession.FlurryPrimaryStoreVisits++;
        }

        private void SetCardPackBody()
        {
            SetShopBody(_shopCardPackBody, Strings.Get(StringID.SHOP_BTN_CARD_PACK));
        }

        private void SetShopBody(RightBody body, string title)
        {
            SetBody(body);
            SetHeaderTitle(title);
        }

        private static int GetCardPackPrice()
        {
            var dynamicStore = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS) as NetworkClasses.DynamicStore;

            if (dynamicStore == null)
            {
                throw new Exception("store command received with no available dynamic store");
            }

            var trade = dynamicStore.GetSecondaryTrade("5000");

            if (trade == null)
            {
                Debug.LogError("Can't retrieve trade from dynamic Store");
                return -1;
            }

            return int.Parse(trade.source.items[0].amount);
        }

        #endregion

        #region Ward robe methods

        private void OnEnterWardRobeState()
        {
            SetArmoryScreen(BackToMainMenu, CharacterClassType.None);
        }

        private void SetArmoryScreen(UnityAction backAction, CharacterClassType classType)
        {
            SetColumn(_lockerRoomClassSelectorColumn);
            SetBody(_overviewBody);
            SetBackAction(backAction);

            SetHeaderTitle(Strings.Get(StringID.MAIN_MENU_BTN_LOCKER_ROOM));
        }

        #endregion

        #region Booster opening methods

        private void CardPackOpeningButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            ChangeState(EMenuState.CardPackOpening);
        }

        private void OnEnterCardPackOpeningState()
        {
            SoundManager.Instance.SetContextState(ContextState.CardPackOpening);

            _menuSkeleton.gameObject.SetActive(false);
            _boosterOpeningPanel.Init();

            MsdkHandler.Instance.PushAndroidBackKeyListner(BoosterOpeningBackButtonHandler);
        }

        private void OnLeaveCardPackOpeningState()
        {
            CloseBoosterOpeningModule();
        }

        private void BoosterOpeningBackButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);

            int nbBoosters = Menu.ClientProfileSession.BoosterCount;

            if (!_boosterOpeningPanel.IsBoosterOpened || nbBoosters == 0)
            {
                ChangeState(EMenuState.MainMenu);
            }
            else
            {
                ResetBoosterOpeningModule();
            }

            MsdkHandler.Instance.PopAndroidBackKeyListner();
        }

        private void CloseBoosterOpeningModule()
        {
            _boosterOpeningPanel.gameObject.SetActive(false);
            _boosterOpeningPanel.ClearCards();
            _menuSkeleton.gameObject.SetActive(true);
        }

        private void ResetBoosterOpeningModule()
        {
            CloseBoosterOpeningModule();
            OnEnterCardPackOpeningState();
        }

        #endregion

        #region Deckbuilder methods

        private void DeckBuilderButtonClickHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            ChangeState(EMenuState.DeckBuilder);
        }

        private void OnEnterDeckBuilderState()
        {
            ShowLoading(true);

            _menuSkeleton.EnableToys(false);
            _menuSkeleton.Header.gameObject.SetActive(true);

            SoundManager.Instance.SetContextState(ContextState.DeckBuilder);

            AssetBundleManager.LoadAssetBundle(EAssetBundle.cardsgeneric, DeckbuilderGenericCardsLoaded);
        }

        private void OnLeaveDeckBuilderState()
        {
            ClearFilter(false);
            _filterSelectorColumn.ClearDisplayedFilters();

            _menuSkeleton.EnableToys(true);
            _menuSkeleton.Header.ActivateDeckButtons(false);
            _menuSkeleton.Header.ActivateIconBackButton();
            _currentCollectionOverviewBody.EnableInteractions(false);

            _bigCardCollectionOverviewBody.ClearCards();
            _miniCardCollectionOverviewBody.ClearCards();
            _deckBuilderColumn.ClearMiniCards();
            AssetBundleManager.UnloadAssetBundle(EAssetBundle.cardsgeneric);

            for (var i = CharacterClassType.Knight; (int)i < 10; i++)
            {
                if (AssetLoadingUtilities.IsCardLocketsBundleLoaded(i))
                {
                    AssetLoadingUtilities.UnloadCardLocketsBundle(i);
                }
            }

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        private void OpenCollection()
        {
            SetHeaderTitle(Strings.Get(StringID.DECKBUILDER_SCREEN_TITLE));
            _menuSkeleton.Header.ActivateDeckButtons(true);
            SetColumn(_cardCollectionClassSelectorColumn);
            SetBody(_currentCollectionOverviewBody);
            SetBackAction(BackToMainMenu);
            _cardCollectionClassSelectorColumn.ClassSelector.SelectDefaultButton();

            _currentCollectionOverviewBody.ShowUneditableDeckText(false);

            CheckCardsCollectionOnboarding();
        }

        private void CheckCardsCollectionOnboarding()
        {
            switch (Menu.ClientProfileSession.DeckBuilderOnboarding)
            {
                case 0:
                    OpenDeckBuilderFirstTimePopup();
                    break;
                case 1:
                    _menuSkeleton.Header.SetBackButtonInteractable(false);
                    _menuSkeleton.Header.SetDeckButtonsInteractable(false);
                    _cardCollectionClassSelectorColumn.ClassSelectedAction += FirstClassSelectedForDeckHandler;
                    _cardCollectionClassSelectorColumn.DisableAllClassesButtonsBut(CharacterClassType.None);
                    _cardCollectionClassSelectorColumn.NewDeckButtonClickedEvent.AddListener(FirstNewDeckButtonHandler);
                    _currentCollectionOverviewBody.EnableInteractions(false);
                    ShowGlobalTextBox(Strings.Get(StringID.TUTO_ARM_DESC_DECKBUILDER_02), HighlightNinjaButton);
                    MsdkHandler.Instance.DisableAndroidBackKey();
                    break;
                case 3:
                    MsdkHandler.Instance.EnableAndroidBackKey();
                    break;
            }
        }

        #endregion
    }
}
