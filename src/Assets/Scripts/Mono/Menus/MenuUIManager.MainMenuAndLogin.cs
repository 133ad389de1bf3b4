using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus
{
    public partial class MenuUIManager : MenuManagerBase
    {
        #region Main Menu

        private void InitMainMenuFlow()
        {
            _loginPanel.Hide();
            ShowLoading(false);

            InitializeCrafting();
            if (_notificationConfig != null)
            {
                _notificationConfig.SetProfile(Menu.ClientProfileSession.Profile);
            }
            LoadGameConfig();
            LoadSeasonInfo();
            StartLoadUserCoroutine();

            if (Menu.ClientProfileSession.MainMenuOnboarding >= 5)
            {
                InitSocialUi();
                Menu.AchievmentManager.RegisterForSocialEvents(_socialUi);
            }

            ChangeState(EMenuState.MainMenu);
        }

        private void OnEnterMainMenuState()
        {
            SoundManager.Instance.SetContextState(ContextState.MainMenu);

            _menuSkeleton.gameObject.SetActive(true);
            _menuSkeleton.Header.gameObject.SetActive(false);
            _menuSkeleton.BlurCameraView(false);

            SetColumn(_mainMenuColumn);
            SetBody(_mainMenuBody);

            _currentBackAction = null;
            MsdkHandler.Instance.PopAllAndroidBackKeyListners();

            RefreshMainMenu();
            CheckEliteRankPromos();
            CheckMainMenuOnboarding();
        }

        private void RefreshMainMenu()
        {
            _mainMenuColumn.SetPlayerName(Menu.ClientProfileSession.Username);
            _mainMenuBody.Refresh();
        }

        private void BackToMainMenu()
        {
            ChangeState(EMenuState.MainMenu);
        }

        private void CheckMainMenuOnboarding()
        {
            switch (Menu.ClientProfileSession.MainMenuOnboarding)
            {
                case 0:
                    _mainMenuColumn.EnableAllButtons(false);
                    DisplayChooseFirstNicknamePopup();
                    break;
                case 1:
                case 2:
                    _mainMenuColumn.DisableAllButtonsButPlay();
                    ShowPressingHandOnButton(_mainMenuColumn.PlayButton);
                    break;
                case 3:
                    _mainMenuColumn.EnableAllButtons(false);
                    ShowPressingHandOnButton(_mainMenuBody.MissionsButton);
                    break;
                case 4:
                    if (Menu.ClientProfileSession.HasOpenedOneCardPack)
                    {
                        Menu.ClientProfileSession.MainMenuOnboarding++;
                        InitSocialUi();
                        Menu.AchievmentManager.RegisterForSocialEvents(_socialUi);
                        _mainMenuColumn.EnableAllButtons(true);
                        DestroyPressingHand();
                    }
                    else
                    {
                        _mainMenuColumn.DisableAllButtonsButShop();
                        ShowPressingHandOnButton(_mainMenuColumn.ShopButton);
                    }
                    break;
                default:
                    _mainMenuColumn.EnableAllButtons(true);
                    DestroyPressingHand();
                    break;
            }
        }

        private void SyncAccountButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            SetState(EMenuState.Login);
            GoToMigrationPanel(false);
        }

        #endregion

        #region Play Mode Selection

        private void PlayButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            if (Menu.ClientProfileSession.MainMenuOnboarding == 1)
            {
                Menu.ClientProfileSession.MainMenuOnboarding++;
            }

            DestroyPressingHand();
            ChangeState(EMenuState.PlayModeSelection);
        }

        private void OnEnterPlayModeSelectionState()
        {
            SoundManager.Instance.SetContextState(ContextState.MainMenu);

            _menuSkeleton.gameObject.SetActive(true);
            _menuSkeleton.Header.gameObject.SetActive(true);
            _menuSkeleton.Header.ActivateIconBackButton();
            SetHeaderTitle(string.Empty);

            _classSelectorColumn.ClassSelector.CheckClassValidities();
            _classSelectorColumn.SetSelectorMode(ClassSelectorColumn.ClassSelectorMode.Deck);

            SetColumn(_playModeSelectorColumn);
            SetBody(_mainMenuBody);
            SetBackAction(BackToMainMenu);

            _playModeSelectorColumn.SetSeasonEnd(_seasonEndDate);

            CheckQuestOnboarding();

            if (Menu.ClientProfileSession.MainMenuOnboarding == 2)
            {
                _menuSkeleton.Header.SetBackButtonInteractable(false);
                _playModeSelectorColumn.DisableAllButtonsButPractice();
                ShowPressingHandOnButton(_playModeSelectorColumn.ArcadeButton);
            }
            else
            {
                _menuSkeleton.Header.SetBackButtonInteractable(true);
                _playModeSelectorColumn.EnableAllButtons(true);
            }

            _playModeSelectorColumn.ActivateQuestButtonGlow(Menu.ClientProfileSession.QuestOnboarding == 0);
            _playModeSelectorColumn.ActivateQuickFightButtonGlow(!Menu.ClientProfileSession.HasSeenPvp);
        }

        private void OnLeavePlayModeSelectionState()
        {
            DestroyPressingHand();
            _playModeSelectorColumn.UnselectAllButtons();
            _classInfoBody.ActivateFightButtonGlow(false);
            _menuSkeleton.Header.SetBackButtonInteractable(true);
        }

        private void PracticeButtonHandler()
        {
            DestroyPressingHand();
            ShowChooseClassScreen(Strings.Get(StringID.SOLO_SCREEN_TITLE), ExecMode.Solo, GameMode.BasicPractice, ClassInfoFightButtonHandler);
            _classInfoBody.ActivateRankedPvpZone(false);
            _classInfoBody.ActivateFightButtonGlow(Menu.ClientProfileSession.MainMenuOnboarding == 2);
        }

        private void PvpButtonHandler()
        {
            Menu.ClientProfileSession.HasSeenPvp = true;
            _playModeSelectorColumn.ActivateQuickFightButtonGlow(false);
            ShowChooseClassScreen(Strings.Get(StringID.PVP_SCREEN_TITLE), ExecMode.Multiplayer, GameMode.RankedFight, ClassInfoFightButtonHandler);
            _classInfoBody.ActivateRankedPvpZone(true);
        }

        private void QuestButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            Menu.SetExecMode(ExecMode.Solo);
            Menu.SetGameMode(GameMode.DailyQuest);

            _menuSkeleton.Header.gameObject.SetActive(true);
            SetHeaderTitle(Strings.Get(StringID.GAMEMODE_QUEST));
            SetColumn(_playModeSelectorColumn);
            SetBody(_questBody);
            SetBackAction(BackToPlayModeSelector);

            if (!Menu.ClientProfileSession.Profile.IsCurrentQuestDayCompleted && Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays < 5)
            {
                _questBody.QuestFightButton.RemoveListener(QuestFightButtonHandler);
                _questBody.QuestFightButton.AddListener(QuestFightButtonHandler);

                if (Menu.ClientProfileSession.QuestOnboarding == 0)
                {
                    Menu.ClientProfileSession.QuestOnboarding++;
                    _playModeSelectorColumn.ActivateQuestButtonGlow(false);
                    _questBody.ActivateFightButtonGlow(true);
                }
            }
        }

        private void QuestFightButtonHandler()
        {
            _questBody.ActivateFightButtonGlow(false);
            ShowChooseClassScreen(Strings.Get(StringID.GAMEMODE_QUEST), ExecMode.Solo, GameMode.DailyQuest, ClassInfoFightButtonHandler);
            _classInfoBody.ActivateRankedPvpZone(false);
        }

        private void TutorialButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            _menuSkeleton.Header.gameObject.SetActive(true);
            SetHeaderTitle(Strings.Get(StringID.PLAY_BTN_TUTORIAL));
            SetColumn(_playModeSelectorColumn);
            SetBody(_tutorialBody);
            SetBackAction(BackToPlayModeSelector);
        }

        private void TutorialMissionButtonHandler(int missionIdx)
        {
            SoundManager.Instance.PlaySound(GameSound.UIFightButton);

            // The tutorial starts the mission that follows the last successful one
            Menu.ClientProfileSession.LastSuccessfulMission = missionIdx - 1;
            ChangeState(EMenuState.Tutorial);
        }

        private void ClassSelectedForBwattleHandler()
        {
            CharacterClassType selectedClass = _classSelectorColumn.ClassSelector.SelectedCharacterType;

            if (_activeBody == _opponentInfoBody)
            {
                _opponentInfoBody.SetClassInfo(selectedClass);
                return;
            }

            _classInfoBody.SetClassInfo(selectedClass);
            _classSelectorColumn.SelectDefaultDeck(Menu.ClientProfileSession.GetLastUsedDeckFor(selectedClass));
        }

        private void ClassInfoFightButtonHandler()
        {
            var deckSelector = _classSelectorColumn.GetActiveDeckSelector();
            DeckManager.Default.SetSelectedDeck(deckSelector.SelectedDeck);

            switch (Menu.CurrentGameMode)
            {
                case GameMode.BasicPractice:
                case GameMode.RandomPractice:
                    ShowOpponentInfoBody();
                    break;
                case GameMode.DailyQuest:
                    var quest = Menu.QuestManager.GetQuestIndex(Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays + 1);
                    DeckManager.Default.SetSelectedAiDeck(quest.Param.OpponentClass);
                    PrepareGameLaunch();
                    break;
                case GameMode.RankedFight:
                case GameMode.UnrankedFight:
                    Menu.SetGameMode(_classInfoBody.RankedPvpSelected ? GameMode.RankedFight : GameMode.UnrankedFight);
                    PrepareGameLaunch();
                    break;
                default:
                    PrepareGameLaunch();
                    break;
            }
        }

        private void ShowOpponentInfoBody()
        {
            _classInfoBody.ActivateFightButtonGlow(false);
            _classSelectorColumn.SetSelectorMode(ClassSelectorColumn.ClassSelectorMode.None);
            _classSelectorColumn.ClassSelector.UnlockClassesButtons();

            SetHeaderTitle(Strings.Get(StringID.PLAY_TITLE_SELECT_OPPONENT));
            SetBody(_opponentInfoBody);
            SetBackAction(BackFromOpponentInfo);

            _classSelectorColumn.ClassSelector.SelectDefaultButton();
        }

        private void OpponentInfoFightButtonHandler()
        {
            CharacterClassType opponentClass = _classSelectorColumn.ClassSelector.SelectedCharacterType;
            DeckManager.Default.SetSelectedAiDeck(opponentClass);

            _classSelectorColumn.ClassSelector.CheckClassValidities();
            _classSelectorColumn.SetSelectorMode(ClassSelectorColumn.ClassSelectorMode.Deck);

            PrepareGameLaunch();
        }

        #endregion

        #region Login

        private void SendAnonymousLoginInfos()
        {
            var command = new LoginProfileCommand
            {
                MailAddress = string.Empty,
                Password = string.Empty
            };
            RequestLoginProfileCommand(command, null);
        }

        private void SendRegularLoginInfos()
        {
            var credentials = new LoginInfos
            {
                UseAnonymous = false,
                UsePlayground = false,
                MailAddress = _loginPanel.UsernameFieldContent,
                Password = _loginPanel.PasswordFieldContent
            };

            var command = new LoginProfileCommand
            {
                MailAddress = credentials.MailAddress,
                Password = credentials.Password
            };
            RequestLoginProfileCommand(command, credentials);
        }

        private void SendMigrationInfos()
        {
            var credentials = new LoginInfos
            {
                UseAnonymous = false,
                UsePlayground = false,
                MailAddress = _loginPanel.UsernameFieldContent,
                Password = _loginPanel.PasswordFieldContent
            };

            var command = new MigrationProfileCommand
            {
                MailAddress = credentials.MailAddress,
                Password = credentials.Password,
                Force = false
            };
            RequestMigrationProfileCommand(command, credentials, false);
        }

        private void RequestLoginProfileCommand(LoginProfileCommand command, LoginInfos credentials)
        {
            _loginPanel.OnLoginPlayer();
            Menu.ClientProfileSession.RequestProfileCommand(command, (sender, args) => LoginCompletedHandler(args, credentials));
        }

        private void LoginCompletedHandler(NodeProfileEventArgs args, LoginInfos credentials)
        {
            if (args.success)
            {
                if (credentials != null)
                {
                    AutoLogin.SaveCredentials(credentials);
                }

                _loginPanel.Hide();
                InitializeProfileManagers();
                OnLoggedIn();
            }
            else
            {
                Debug.LogErrorFormat("Login failed: error {0} -> {1}", args.errorCode, args.errorMessage);
                _loginPanel.DisplayErrorMessage(Strings.Get(StringID.LOGIN_MSG_BAD_CREDENTIALS));
            }
        }

        private void InitializeProfileManagers()
        {
            Menu.InitializeMissionManager();
            Menu.InitializeQuestManager();
            Menu.InitializeAchievmentManager();
            Menu.AchievmentManager.RegisterAchievmentCompleteHandler(AchievmentCompletedHandler);
        }

        private void RequestMigrationProfileCommand(MigrationProfileCommand command, LoginInfos credentials, bool withFacebook)
        {
            _oldPlayerId = Menu.ClientProfileSession.UserId;
            _oldUplayId = VallaraSession.MainInstance.UserId;

            _loginPanel.OnLoginPlayer();
            Menu.ClientProfileSession.RequestProfileCommand(command, (sender, args) => MigrationCompletedHandler(args, credentials, withFacebook));
        }

        private void MigrationCompletedHandler(NodeProfileEventArgs args, LoginInfos credentials, bool withFacebook)
        {
            if (args.success)
            {
                AutoLogin.SaveCredentials(credentials);

                _loginPanel.MigrationMode = false;
                _loginPanel.Hide();
                _menuSkeleton.gameObject.SetActive(true);

                if (withFacebook && _socialUi != null)
                {
                    _socialUi.MsdkAutoConnectToSocialNetworks(1f);
                }

                if (Menu.ClientProfileSession.UserId != _oldPlayerId)
                {
                    // The account was already bound to another profile: the menus start again with this one
                    ShutdownSocialUi();
                    Menu.AchievmentManager.UnregisterAchievmentCompleteHandler(AchievmentCompletedHandler);
                    InitializeProfileManagers();
                    OnLoggedIn();
                }
                else if (_currentState == EMenuState.MainMenu)
                {
                    OnEnterMainMenuState();
                }
                else
                {
                    BackToMainMenu();
                }
            }
            else
            {
                Debug.LogErrorFormat("Migration failed: error {0} -> {1}", args.errorCode, args.errorMessage);
                _loginPanel.DisplayErrorMessage(Strings.Get(StringID.MESSAGE_DESC_ERROR));
            }

            _oldPlayerId = null;
            _oldUplayId = null;
        }

        private void playgroundLoginDoneHandler(PlaygroundLoginData loginData)
        {
            if (loginData == null || !loginData.IsLoggedIn)
            {
                _loginPanel.DisplayErrorMessage(Strings.Get(StringID.LOGIN_MSG_BAD_CREDENTIALS));
                return;
            }

            var credentials = new LoginInfos
            {
                UseAnonymous = false,
                UsePlayground = true,
                MailAddress = string.Empty,
                Password = string.Empty
            };

            var command = new LoginProfileCommand
            {
                MailAddress = string.Empty,
                Password = string.Empty,
                UplayId = loginData.VallaraId,
                VallaraTicket = loginData.VallaraTicket
            };
            RequestLoginProfileCommand(command, credentials);
        }

        private void playgroundMigrationDoneHandler(PlaygroundLoginData loginData)
        {
            if (loginData == null || !loginData.IsLoggedIn)
            {
                MsdkHandler.Instance.PlaygroundDataChanged -= playgroundDataChangedHandler;
                _loginPanel.DisplayErrorMessage(Strings.Get(StringID.LOGIN_MSG_BAD_CREDENTIALS));
                return;
            }

            var credentials = new LoginInfos
            {
                UseAnonymous = false,
                UsePlayground = true,
                MailAddress = string.Empty,
                Password = string.Empty
            };

            var command = new MigrationProfileCommand
            {
                UplayId = loginData.VallaraId,
                VallaraTicket = loginData.VallaraTicket,
                Force = false
            };
            RequestMigrationProfileCommand(command, credentials, loginData.IsFacebookAccount);
        }

        private void playgroundDataChangedHandler()
        {
            MsdkHandler.Instance.PlaygroundDataChanged -= playgroundDataChangedHandler;
            MsdkHandler.Instance.InitFacebookData();
        }

        private void GoToMigrationPanel(bool useFacebookOnly)
        {
            if (_socialUi != null && _socialUi.IsOpened)
            {
                _socialUi.Close();
            }

            _menuSkeleton.gameObject.SetActive(false);
            _loginPanel.MigrationMode = true;
            _loginPanel.UseAutoLoginWithFacebookOnly = useFacebookOnly;
            _loginPanel.Show();

            if (useFacebookOnly)
            {
                LoginPanelFacebookButtonHandler();
            }
        }

        private void LoginPanelCloseButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);

            if (_loginPanel.MigrationMode)
            {
                MsdkHandler.Instance.PlaygroundDataChanged -= playgroundDataChangedHandler;
                _loginPanel.MigrationMode = false;
                _loginPanel.Hide();
                _menuSkeleton.gameObject.SetActive(true);
                BackToMainMenu();
            }
            else
            {
                // Playing without an account: the EULA must be accepted first
                ShowEulaPopup();
            }
        }

        #endregion

        #region Logout

        private void ConfirmLogoutRequestButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);

            AutoLogin.DeleteCredentials();
            MsdkHandler.Instance.LogoutFromFacebook();
            MsdkHandler.Instance.LogoutFromPlayground();
            _settingsBody.UplayConnectionSwitch.IsOn = false;

            OnWillLogout();
            LogoutUser(true);
        }

        protected override void LogoutUser(bool clearForm)
        {
            if (_loginPanel != null)
            {
                _loginPanel.OnLogoutPlayer(clearForm);
            }

            if (Menu.ClientProfileSession.LoggedIn)
            {
                Menu.ClientProfileSession.RequestProfileCommand(new LogoutProfileCommand(), LogoutCompletedHandler);
            }
            else
            {
                LogoutCompletedHandler(this, null);
            }
        }

        private void LogoutCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            StopLoadUserCoroutine();
            ShutdownSocialUi();
            DestroyPressingHand();
            DestroyMovingHand();
            DestroyTextbox();
            _cardZoomModule.SetCrafter(null);

            ChangeState(EMenuState.Login);
        }

        #endregion
    }
}
