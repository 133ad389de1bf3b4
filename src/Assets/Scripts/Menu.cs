/*
 * Keeps the process-wide game context: the execution mode and game mode, and the client, bot and
 * emulated-server game sessions. It also holds the tutorial, the bot AI and the mission, quest and
 * achievement managers. Callers pick a mode with SetExecMode, then InitializeGameBasedOnExecMode
 * disposes the old sessions and builds the sessions and network gateway that mode needs. When the
 * gateway loops back, HandleNetworkInfos routes each incoming GameCommand to the session named as
 * its receiver. After the game scene loads, OnGameMapLoaded injects a StartServerCommand for the
 * locally hosted modes. When the client game ends, the gateway and node session are torn down and
 * the profile goes back to Online. InitializeProfileSession has to run first, because
 * RegisterEvents and several initializers dereference ClientProfileSession.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using TouchScript.Gestures;
using UnityEngine.UI;
using Assets.Scripts.Localization;

namespace Assets.Scripts
{
    public static class Menu
    {
        // STATICS
        // -------
        
        // EXEC CONTEXT
        private static ExecMode _currentExecMode = default(ExecMode);
        private static GameMode _currentGameMode;

        // SESSIONS
        private static GameSession _clientGameSession;
        /// <summary>
        /// The bot and emulated-server sessions exist only in the locally hosted modes and are null
        /// otherwise, which is why routing and ForceFuriesOnAllGameSessions check them for null.
        /// </summary>
        private static GameSession _botGameSession;
        private static GameSession _emulatedServerSession;
        private static Tutorial _tutorial;
        /// <summary>
        /// Set by TutorialMissionStarted and cleared by SetExecMode when leaving tutorial mode.
        /// </summary>
        private static MissionStartedEventArgs _currentTutorialMissionEventArgs;
        private static ProfileSession _clientProfileSession;
        
        // AI
        private static Bot _ai;

        // Loading
        private static float _startLoadingTime;
        /// <summary>
        /// Recorded together with StartLoadingTime by LaunchNewMap, so a later reading can measure
        /// what a scene load cost.
        /// </summary>
        private static uint _startLoadingMemory;
        private static int _lastLoadedTestMapIndex;

        // EVENTS AND DIRTY FLAGS
        private static bool _listeningEvents;

        /// <summary>
        /// These managers are created only by the Initialize*Manager methods. A null mission
        /// manager makes RegisterMissionManager do nothing.
        /// </summary>
        private static Assets.Scripts.Missions.MissionManager _missionManager;
        private static Assets.Scripts.Achievments.AchievmentManager _achievmentManager;
        private static Assets.Scripts.Quests.QuestsManager _questManager;

        // VARIABLES
        // ---------

        // LOCAL GAME DATA

        public static ExecMode CurrentExecMode { get { return _currentExecMode; } }
        public static GameMode CurrentGameMode { get { return _currentGameMode; } }
        public static GameSession ClientGameSession { get { return _clientGameSession; } }
        public static Assets.Scripts.Missions.MissionManager MissionManager { get { return _missionManager; } }
        public static Assets.Scripts.Quests.QuestsManager QuestManager { get { return _questManager; } }
        public static Assets.Scripts.Achievments.AchievmentManager AchievmentManager { get { return _achievmentManager; } }
        public static GameSession BotGameSession { get { return _botGameSession; } }
        public static GameSession EmulatedServerSession { get { return _emulatedServerSession; } }
        public static ProfileSession ClientProfileSession { get { return _clientProfileSession; } }
        public static Tutorial Tutorial { get { return _tutorial; } }
        public static MissionStartedEventArgs CurrentTutorialMissionStartedArgs { get { return _currentTutorialMissionEventArgs; } }
        public static float StartLoadingTime { get { return _startLoadingTime; } }
        public static uint StartLoadingMemory { get { return _startLoadingMemory; } }
        public static int LastLoadedTestMapIndex { get { return _lastLoadedTestMapIndex; } }
        public static Bot Ai { get { return _ai; } }

        /// <summary>
        /// Without a profile it returns a placeholder. While a tutorial exists and main-menu
        /// onboarding is still 0, it returns the tutorial's scripted name. Otherwise it returns the
        /// account username.
        /// </summary>
        public static string PlayerName
        {
            get
            {
                if (_clientProfileSession == null)
                {
                    return "UnknownPlayer";
                }
                else if (_tutorial != null && _clientProfileSession.MainMenuOnboarding == 0)
                {
                    return _tutorial.PlayerName;
                }
                return _clientProfileSession.Username;
            }
        }

        private static string _opponentDeckId;
        /// <summary>
        /// While a tutorial exists, its deck overrides the stored value. The setter still stores
        /// the value, so it shows through again once the tutorial is cleared.
        /// </summary>
        public static string OpponentDeckId
        {
            get {
                if (_tutorial != null)
                {
                    return _tutorial.OpponentDeckId;
                }
                return _opponentDeckId;
            }
            set
            {
                _opponentDeckId = value;
            }
        }

        private static string _opponentType;
        /// <summary>
        /// Reports "bot" for as long as a tutorial exists, whatever was assigned.
        /// </summary>
        public static string OpponentType
        {
            get
            {
                if (_tutorial != null)
                {
                    return "bot";
                }
                return _opponentType;
            }

            set
            {
                _opponentType = value;
            }
        }

        // FUNCTIONS
        // ---------

        public static void SetExecMode(ExecMode em)
        {
            // Leaving tutorial mode unsubscribes the mission handlers before dropping the
            // tutorial, so it no longer writes progress into the profile, and the AI is dropped as
            // well. This also runs when the new mode is Tutorial again, so re-entering tutorial
            // mode always starts from a cleared tutorial.
            if (_currentExecMode == ExecMode.Tutorial)
            {
                _currentTutorialMissionEventArgs = null;
                _tutorial.MissionStarted -= TutorialMissionStarted;
                _tutorial.MissionCompleted -= TutorialMissionCompleted;
                _tutorial = null;
                _ai = null;
            }
            _currentExecMode = em;
        }

        public static void SetGameMode(GameMode ugt)
        {
            _currentGameMode = ugt;
        }

        /// <summary>
        /// RegisterEvents comes first so logout is watched, then FlushSessions disposes the
        /// previous sessions before the switch replaces them.
        /// </summary>
        public static void InitializeGameBasedOnExecMode()
        {
            RegisterEvents();
            UnityEngine.Debug.Log("Initializing " + _currentExecMode + " game session");
            FlushSessions();
            switch (_currentExecMode)
            {
				case ExecMode.Solo:
					InitializeSoloGame();
					break;
				case ExecMode.Tutorial:
					InitializeTutorialGame();
					break;
				case ExecMode.Multiplayer:
					InitializeMultiplayerGame();
					break;
				case ExecMode.Replay:
					InitializeReplayGame();
		    		break;
				default:
					Debug.LogError("Unknown ExecMode");
					break;

            }
        }
        
		/// <summary>
		/// The debugSoloInLocal setting decides whether a solo match runs entirely on this machine,
		/// with a loopback gateway, bot and emulated server, or against the online server with only
		/// a client session.
		/// </summary>
		private static void InitializeSoloGame()
        {
            bool debugSoloInLocal = Config.getCurrent().debugSoloInLocal;
            if (debugSoloInLocal)
            {
                StartLocalNetworkGateway();
            }
            else
            {
                StartOnlineNetworkGateway();
            }
            
            _clientGameSession = new ClientGameSession(0);
            _clientGameSession.GameEnded += GameEndedHandler;
            RegisterMissionManager();
            
            if (debugSoloInLocal)
            {
                _botGameSession = new ClientGameSession(0);
                _emulatedServerSession = new ServerGameSession(0);
                // The bot plays through its own session and talks to the emulated server. The
                // profile's IsNoob value is passed to the Bot.
                _ai = new Bot(_botGameSession, _emulatedServerSession, ClientProfileSession.Profile.IsNoob);
                _emulatedServerSession.WaitFor(true, false);
            }
            else
            {
                _botGameSession = null;
                _emulatedServerSession = null;
                _ai = null;
            }
        }

        /// <summary>
        /// _ai is non-null only after a local solo or tutorial initialization. Call this after one
        /// of those.
        /// </summary>
        public static void SetBotCharacterClass(CharacterClassType characterClass)
        {
            _ai.SetCharacterClass(characterClass);
        }

        /// <summary>
        /// A tutorial always runs locally, against an AI whose search depth is capped at 2. It
        /// resumes after the profile's LastSuccessfulMission. No mission manager is registered, so
        /// tutorial games do not count toward missions.
        /// </summary>
        private static void InitializeTutorialGame()
        {
            StartLocalNetworkGateway();
            
            _clientGameSession = new ClientGameSession(0);
            _clientGameSession.GameEnded += GameEndedHandler;
            
            _botGameSession = new ClientGameSession(0);
            _emulatedServerSession = new ServerGameSession(0);
            _emulatedServerSession.WaitFor(true, false);
            
            _ai = new Bot(_botGameSession, _emulatedServerSession, true);
            _ai.ForceDepthMax(2);

            _tutorial = new Tutorial
                        {
                            GameSession = _emulatedServerSession,
                            LastSuccessfulMission = ClientProfileSession.LastSuccessfulMission
                        };
            
            // Subscribing before StartNextMission means a MissionStarted raised during that call
            // is not missed.
            _tutorial.MissionStarted += TutorialMissionStarted;
            _tutorial.MissionCompleted += TutorialMissionCompleted;

            _tutorial.StartNextMission();
        }

        /// <summary>
        /// Here the server is remote, so only the client session exists and no bot or emulated
        /// server is kept.
        /// </summary>
        private static void InitializeMultiplayerGame()
        {
            StartOnlineNetworkGateway();
            
            _clientGameSession = new ClientGameSession(0);
            _clientGameSession.GameEnded += GameEndedHandler;
            RegisterMissionManager();
            
            _botGameSession = null;
            _emulatedServerSession = null;
            _ai = null;
        }

        /// <summary>
        /// Replay builds both local sessions and a server session but creates no AI and makes no
        /// WaitFor call. The server session is the one SimulateStartServerCommand later targets.
        /// </summary>
        private static void InitializeReplayGame()
        {
            StartLocalNetworkGateway();
            
            _clientGameSession = new ClientGameSession(0);
            _clientGameSession.GameEnded += GameEndedHandler;
            
            _botGameSession = new ClientGameSession(0);
            _emulatedServerSession = new ServerGameSession(0);
        }

        private static void FlushSessions()
        {
            // Each flush disposes and nulls one field, so every session reference is gone before
            // the next mode initializes.
            FlushSession(ref _clientGameSession);
            FlushSession(ref _botGameSession);
            FlushSession(ref _emulatedServerSession);
        }

        /// <summary>
        /// Taken by ref so the static field itself is set to null. A null session is skipped, so
        /// flushing twice is harmless.
        /// </summary>
        private static void FlushSession(ref GameSession session)
        {
            if(session == null)
            {
                return;
            }
            session.Dispose();
            session = null;
        }

        private static void StartLocalNetworkGateway()
        {
            // A local game gets a freshly created default gateway and a reset node session before
            // init. ShouldLoopBack is set to true, so outgoing commands come back through
            // HandleNetworkInfos.
            NetworkGatewayManager.CreateDefaultGateway();
            NodeSessionManager.ResetDefault();
            StartNetworkGateway(true);
        }

        private static void StartOnlineNetworkGateway()
        {
            // The online path reuses whatever default gateway already exists, without creating or
            // resetting one.
            StartNetworkGateway(false);
        }

        private static void StartNetworkGateway(bool isLocalGame)
        {
            var gateway = NetworkGatewayManager.Default;
            gateway.ShouldLoopBack = isLocalGame;
            // HandleNetworkInfos stays subscribed until UnregisterNetworkEvents runs at game end.
            gateway.OnRecieveInfos += HandleNetworkInfos;
            gateway.Init();
        }

        public static void InitializeProfileSession()
        {
             _clientProfileSession = ProfileSessionFactory.spawn(null);   
        }

        public static void InitializeMissionManager()
        {
            _missionManager = new Assets.Scripts.Missions.MissionManager();
        }

        public static void InitializeQuestManager()
        {
            // Quest and achievement managers are built from the profile, so
            // InitializeProfileSession must have run first.
            _questManager = new Assets.Scripts.Quests.QuestsManager(ClientProfileSession.Profile);
        }

        public static void InitializeAchievmentManager()
        {
            _achievmentManager = new Assets.Scripts.Achievments.AchievmentManager(ClientProfileSession.Profile);
        }

        /// <summary>
        /// Loads the scene named "GameSession" through LaunchNewMap, so the loading time and memory
        /// are recorded.
        /// </summary>
        public static void LaunchGameMap()
        {
            LaunchNewMap("GameSession");
        }

        public static void RegisterEvents()
        {
            // The flag keeps repeated calls from adding the logout handler again while it stays
            // set. UnregisterNetworkEvents clears it.
            if (!_listeningEvents)
            {
                ClientProfileSession.LogoutDetected += OnLogoutDetected;

                _listeningEvents = true;
            }
        }

        private static void GameEndedHandler(object sender, GameEndedArgs e)
        {
            // Teardown order: stop routing network commands, terminate and destroy the gateway,
            // destroy the node session, then mark the profile Online again.
            UnregisterNetworkEvents();

            // Kill any NetworkGateway left running
            if(NetworkGatewayManager.Default != null)
            {
                NetworkGatewayManager.Default.Terminate();
                NetworkGatewayManager.DestroyDefaultGateway();
            }
            
            // Kill any left-running network session
            if(NodeSessionManager.Default != null)
            {
                NodeSessionManager.DestroyDefaultSession();
            }
            
            _clientProfileSession.Profile.UpdateStatus(UserStatus.Online);
        }

        // The player's missions follow the solo and multiplayer matches of the player's session
        private static void RegisterMissionManager()
        {
            // Without an initialized mission manager, games run with no mission tracking and no
            // second GameEnded handler.
            if (_missionManager == null)
            {
                return;
            }
            _missionManager.RegisterGameSessionEvents(_clientGameSession);
            _clientGameSession.GameEnded += MissionGameEndedHandler;
        }

        private static void MissionGameEndedHandler(object sender, GameEndedArgs e)
        {
            // The winner is derived from the local result. For example, if Player1's result is
            // Win, Player1 is passed as winner. Any other result passes the opponent from
            // GameTools.GetOtherPlayer instead.
            ActorType player = e.GameResultInfos.Player;
            _missionManager.TreatEndGame(player, e.GameResultInfos.Result == GameResult.Win ? player : GameTools.GetOtherPlayer(player));
        }

        private static void UnregisterNetworkEvents()
        {
            if (NetworkGatewayManager.Default != null)
            {
                NetworkGatewayManager.Default.OnRecieveInfos -= HandleNetworkInfos;
            }
            _listeningEvents = false;
        }

        private static void HandleNetworkInfos(object info)
        {
            // Anything that is not a GameCommand is ignored. Server-addressed commands reach only
            // the emulated server, so they are dropped when it is null in online play. AllPlayers
            // goes to both the client and the bot. Otherwise the receiver is matched against the
            // owners, client first, and a receiver matching neither is dropped.
            GameCommand command = info as GameCommand;
            if (command == null) return;
            if (command.Receiver == ActorType.Server)
            {
                if (_emulatedServerSession != null)
                {
                    _emulatedServerSession.OnGameCommand(info as GameCommand);
                }
            }
            else if (command.Receiver == ActorType.AllPlayers)
            {
                if (_clientGameSession != null)
                {
                    _clientGameSession.OnGameCommand(info as GameCommand);
                }

                if (_botGameSession != null)
                {
                    _botGameSession.OnGameCommand(info as GameCommand);
                }
            }
            else if (_clientGameSession != null && command.Receiver == _clientGameSession.Owner)
            {
                _clientGameSession.OnGameCommand(info as GameCommand);
            }
            else if (_botGameSession != null && command.Receiver == _botGameSession.Owner)
            {
                _botGameSession.OnGameCommand(info as GameCommand);
            }
        }

        private static void TutorialMissionStarted(object sender, MissionStartedEventArgs missionEventArgs)
        {
            _currentTutorialMissionEventArgs = missionEventArgs;
        }

        private static void TutorialMissionCompleted(object sender, MissionCompletedEventArgs e)
        {
            // Completing mission 3 marks the tutorial as finished once. Every completion also
            // stores its number, and InitializeTutorialGame reads it to resume.
            if (e.MissionNumber == 3)
            {
                ClientProfileSession.HasFinishedTutorialOnce = true;
            }

            ClientProfileSession.LastSuccessfulMission = e.MissionNumber;
        }

        private static void OnLogoutDetected(object sender, NodeProfileEventArgs e)
        {
            // On logout only the gateway is terminated and destroyed. The game sessions are left
            // untouched.
            if (NetworkGatewayManager.Default == null)
            {
                return;
            }

            NetworkGatewayManager.Default.Terminate();
            NetworkGatewayManager.DestroyDefaultGateway();
        }

        public static void OnGameMapLoaded()
        {
            bool debugSoloInLocal = Config.getCurrent().debugSoloInLocal;
            // Solo-in-local, tutorial and replay are the modes that host the server on this
            // machine, so each of them gets a simulated start command once the scene is ready.
            if (_currentExecMode == ExecMode.Solo && debugSoloInLocal)
            {
                SimulateStartServerCommand();
            }

            if (_currentExecMode == ExecMode.Tutorial || _currentExecMode == ExecMode.Replay)
            {
                SimulateStartServerCommand();
            }
        }

        private static void SimulateStartServerCommand()
        {
            var gateway = NetworkGatewayManager.Default;

            // Creating the server session if it is missing gives the Server-addressed command a
            // target in HandleNetworkInfos.
            if (_emulatedServerSession == null)   // If a server container doesnt yet exist, create one.
            {
                _emulatedServerSession = new ServerGameSession(0);
            }

            // The command is handed to the gateway as if it came from the network, addressed to
            // Server with an Unknown sender, so it takes the same route as real traffic.
            StartServerCommand command = new StartServerCommand {Sender = ActorType.Unknown ,Receiver = ActorType.Server};
            gateway.RecieveInfos(command);
        }

        public static void ActivateServerMode()
        {
            // Sets Server mode directly and skips SetExecMode's tutorial cleanup. IsReferee tests
            // for this mode.
            _currentExecMode = ExecMode.Server;
        }

        public static bool IsSoloGame()
        {
            return _currentExecMode == ExecMode.Solo;
        }

        public static bool IsSoloGameInLocal()
        {
            return IsSoloGame() && Config.getCurrent().debugSoloInLocal;
        }

        public static bool IsMultiplayerGame()
        {
            return _currentExecMode == ExecMode.Multiplayer;
        }

        public static bool IsGameHandledLocally()
        {
            // Server mode is neither local nor remote, so in that mode DetermineHostedPlayer falls
            // through to Unknown.
            return IsSoloGameInLocal() || IsReplayGame() || IsTutorialGame();
        }

        public static bool IsGameHandledRemotely()
        {
            return IsMultiplayerGame() || (IsSoloGame() && !Config.getCurrent().debugSoloInLocal);
        }

        public static bool IsReferee()
        {
            return _currentExecMode == ExecMode.Server;
        }

        public static bool IsReplayGame()
        {
            return _currentExecMode == ExecMode.Replay;
        }

        public static bool IsTutorialGame()
        {
            return _currentExecMode == ExecMode.Tutorial;
        }

        public static bool IsTutorialGameWithAutonomousAi()
        {
            // True only in tutorial mode when the tutorial reports its AI as autonomous.
            return IsTutorialGame() && _tutorial.HasAutonomousAi();
        }

        /// <summary>
        /// Gets the level of a class
        /// </summary>
        /// <param name="characterClassType"></param>
        /// <returns>
        /// Level of the class
        /// </returns>
        public static int GetLevelOfClass(CharacterClassType characterClassType)
        {
            // Without a profile session, this and GetXpInLevelOfClass report 0 instead of failing.
            if (_clientProfileSession != null)
            {
                return _clientProfileSession.GetLevelOfClass(characterClassType);
            }

            return 0;
        }

        /// <summary>
        /// Gets the xp in level of a class
        /// </summary>
        /// <param name="characterClassType"></param>
        /// <returns>
        /// Xp in the level of the class
        /// </returns>
        public static int GetXpInLevelOfClass(CharacterClassType characterClassType)
        {
            if (_clientProfileSession != null)
            {
                return _clientProfileSession.GetXpInLevelOfClass(characterClassType);
            }

            return 0;
        }

        public static ActorType DetermineHostedPlayer()
        {
            // Remote games ask the node session which side is hosted. Locally handled games always
            // put the human on Player1. Any other mode gives Unknown.
            if (IsGameHandledRemotely())
            {
                return NodeSessionManager.Default.DetermineHostedPlayer();
            }
            else if (IsGameHandledLocally())
            {
                return ActorType.Player1;
            }
            else
            {
                return ActorType.Unknown;
            }
        }

        public static void LaunchNewMap(string mapName)
        {
            // Time and allocated memory are captured just before the synchronous
            // Application.LoadLevel call, as the loading baseline.
            _startLoadingTime = Time.time;
            _startLoadingMemory = UnityEngine.Profiler.GetTotalAllocatedMemory();
            Application.LoadLevel(mapName);
        }

        public static void InitializeAi()
        {
            // Valid only where an AI was created, which means a local solo game or a tutorial.
            _ai.Initialize();
        }

        public static void ActivateAi()
        {
            _ai.Activate();
        }

        public static ActorType GetAiPlayer()
        {
            // Reports Invalid when there is no bot session. Replay has a bot session but no AI, so
            // it still returns that session's owner.
            return _botGameSession != null ? _botGameSession.Owner : ActorType.Invalid;
        }

        /// <summary>
        /// The same fury card indexes go to every existing session, so the client, bot and emulated
        /// server all agree on them.
        /// </summary>
        public static void ForceFuriesOnAllGameSessions(int player1FuryCardIndex, int player2FuryCardIndex)
        {
            if (_clientGameSession != null)
            {
                _clientGameSession.ForceFuries(player1FuryCardIndex, player2FuryCardIndex);
            }

            if (_botGameSession != null)
            {
                _botGameSession.ForceFuries(player1FuryCardIndex, player2FuryCardIndex);
            }

            if (_emulatedServerSession != null)
            {
                _emulatedServerSession.ForceFuries(player1FuryCardIndex, player2FuryCardIndex);
            }
        }

        public static bool OnBoardingActive()
        {
            int mainMenuOnboarding = ClientProfileSession.MainMenuOnboarding;
            int deckBuilderOnboarding = ClientProfileSession.DeckBuilderOnboarding;
            int craftingOnboarding = ClientProfileSession.CraftingOnboarding;

            // Each onboarding track counts as active once it has started (above 0) and until it
            // reaches its end value: 5 for the main menu, 3 for the deck builder, 4 for crafting.
            // For example, values 5, 0 and 4 give false, while deck builder at 1 gives true.
            return (mainMenuOnboarding > 0 && mainMenuOnboarding != 5) || (deckBuilderOnboarding > 0 && deckBuilderOnboarding != 3) || (craftingOnboarding > 0 && craftingOnboarding != 4);
        }

        public static void OnMainmenuLoaded()
        {
            // Returning to the main menu disposes all game sessions. The mode, tutorial and AI
            // references are left as they were.
            FlushSessions();
        }
    }
}
