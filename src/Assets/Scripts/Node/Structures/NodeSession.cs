/*
 * Holds the state of one match as seen from this process: ids, deck ids, types and versions for
 * players A and B, the referee id N, and the id of the local participant. Role properties compare
 * the local id against these slots. The opponent accessors route reads and writes to whichever
 * slot the local player does not hold. Game flow passes through one-shot notifications:
 * NotifyGameInit raises a flag that IsGameInitPending consumes, and NotifyGameEnd marks the game
 * over. NotifyGameWinner resolves the result, either by raising GameResultAvailable for both
 * players or by handing the winner to a GameEndProcessor.
 */
using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Missions;
using BestHTTP;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    public class NodeSession
    {
        private string _currentPlayerId = null;
        private string _playerDeckIdA = null;
        private string _playerDeckIdB = null;
        private string _playerTypeA = null;
        private string _playerTypeB = null;
        private string _playerIdA = null;
        private string _playerIdB = null;
        private string _playerIdN = null;
        private string _versionA = null;
        private string _versionB = null;
        private string _versionN = null;
        private NodeProfile _profileA = null;
        private NodeProfile _profileB = null;
        private string _sessionName = string.Empty;
        private string _storageKey = string.Empty;

        /// <summary>
        /// Set by NotifyGameInit and cleared by the first read of IsGameInitPending.
        /// </summary>
        private bool _pendingInit = false;

        private bool _endGameNotified = false;

        private bool _shouldSkipEndGameProcess = false;

        private bool _isProfileALoaded = false;
        private bool _isProfileBLoaded = false;

        /// <summary>
        /// Guards NotifyGameWinner so that the GameEndProcessor path runs once per session.
        /// </summary>
        private bool _gameHasBeenResolved = false;

        private GameEndProcessor _gameEndProcessor;

        private object _pecs = new object(); // ProfileEventsCallbackSync

        public event EventHandler<GameResultArgs> GameResultAvailable;

        public event EventHandler<MissionCompletedArgs> MissionCompleted;

        public MissionManager MissionManagerA { get; private set; }

        public MissionManager MissionManagerB { get; private set; }

        public bool DisableLoadProfileA { get; set; }

        public bool DisableLoadProfileB { get; set; }

        /// <summary>
        /// Each role check needs a non-null local id, so until CurrentPlayerId is set the session
        /// has no role.
        /// </summary>
        public bool IsPlayerA
        {
            get { return _currentPlayerId != null && _currentPlayerId == _playerIdA; }
        }

        public bool IsPlayerB
        {
            get { return _currentPlayerId != null && _currentPlayerId == _playerIdB; }
        }

        /// <summary>
        /// Any non-null id other than the referee's counts as a player, including one that matches
        /// neither A nor B.
        /// </summary>
        public bool IsPlayer
        {
            get { return _currentPlayerId != null && _currentPlayerId != _playerIdN; }
        }

        public bool IsReferee
        {
            get { return _currentPlayerId != null && _currentPlayerId == _playerIdN; }
        }

        /// <summary>
        /// Reading this consumes the flag. The first read after NotifyGameInit returns true and
        /// resets it, and later reads return false until the next notification, so only one caller
        /// should poll it.
        /// </summary>
        public bool IsGameInitPending
        {
            get
            {
                if (_pendingInit)
                {
                    _pendingInit = false;
                    return true;
                }

                return false;
            }
        }

        public bool IsGameOver
        {
            get { return _endGameNotified; }
        }

        public string CurrentPlayerId
        {
            get { return _currentPlayerId; }
            set { _currentPlayerId = value; }
        }

        /// <summary>
        /// When the local id matches neither A nor B, the getter returns null and the setter
        /// discards the value. OpponentType and OpponentPlayerId follow the same rule.
        /// </summary>
        public string OpponentDeckId
        {
            get
            {
                if (IsPlayerA)
                    return _playerDeckIdB;
                if (IsPlayerB)
                    return _playerDeckIdA;
                return null;
            }
            set
            {
                if (IsPlayerA)
                {
                    _playerDeckIdB = value;
                }
                else if (IsPlayerB)
                {
                    _playerDeckIdA = value;
                }
            }
        }

        public string OpponentType
        {
            get
            {
                if (IsPlayerA)
                    return _playerTypeB;
                if (IsPlayerB)
                    return _playerTypeA;
                return null;
            }
            set
            {
                if (IsPlayerA)
                {
                    _playerTypeB = value;
                }
                else if (IsPlayerB)
                {
                    _playerTypeA = value;
                }
            }
        }

        public string OpponentPlayerId
        {
            get
            {
                if (IsPlayerA)
                    return _playerIdB;
                if (IsPlayerB)
                    return _playerIdA;
                return null;
            }
            set
            {
                if (IsPlayerA)
                {
                    _playerIdB = value;
                }
                else if (IsPlayerB)
                {
                    _playerIdA = value;
                }
            }
        }

        public string RefereeId
        {
            get { return _playerIdN; }
            set { _playerIdN = value; }
        }

        /// <summary>
        /// Assigning an id that differs from the current one calls LoadProfileA, while assigning
        /// the same id does nothing. PlayerIdB works the same way with LoadProfileB.
        /// </summary>
        public string PlayerIdA
        {
            get { return _playerIdA; }
            set
            {
                if (value != _playerIdA)
                {
                    _playerIdA = value;
                    LoadProfileA();
                }
            }
        }

        public string PlayerIdB
        {
            get { return _playerIdB; }
            set
            {
                if (value != _playerIdB)
                {
                    _playerIdB = value;
                    LoadProfileB();
                }
            }
        }

        public string VersionA
        {
            get { return _versionA; }
            set { _versionA = value; }
        }

        public string VersionB
        {
            get { return _versionB; }
            set { _versionB = value; }
        }

        public string VersionN
        {
            get { return _versionN; }
            set { _versionN = value; }
        }

        public string PlayerDeckIdA
        {
            get { return _playerDeckIdA; }
            set { _playerDeckIdA = value; }
        }

        public string PlayerDeckIdB
        {
            get { return _playerDeckIdB; }
            set { _playerDeckIdB = value; }
        }

        public string SessionName
        {
            get { return _sessionName; }
            set { _sessionName = value; }
        }

        public string StorageKey
        {
            get { return _storageKey; }
            set { _storageKey = value; }
        }

        /// <summary>
        /// Returns BasicPractice whatever the session state.
        /// </summary>
        public GameMode CurrentGameMode
        {
            get
            {
                return GameMode.BasicPractice;
            }
        }

        public NodeProfile ProfileA
        {
            get { return _profileA; }
        }

        public NodeProfile ProfileB
        {
            get { return _profileB; }
        }

        /// <summary>
        /// True only after both load handlers have seen a successful result. A failed load leaves
        /// its flag false.
        /// </summary>
        public bool IsProfileDataReady
        {
            get { return _isProfileALoaded && _isProfileBLoaded; }
        }

        /// <summary>
        /// Clears the ids, session name and storage key, and disposes the end-game processor and
        /// both profiles. The boolean flags keep their values, so a disposed session still reports
        /// IsGameOver and a resolved game.
        /// </summary>
        public void Dispose()
        {
            _currentPlayerId = null;
            _playerIdA = null;
            _playerIdB = null;
            _playerIdN = null;
            _sessionName = null;
            _storageKey = null;

            if (_gameEndProcessor != null)
            {
                _gameEndProcessor.Dispose();
                _gameEndProcessor = null;
            }

            if (_profileA != null)
            {
                _profileA.Dispose();
                _profileA = null;
            }

            if (_profileB != null)
            {
                _profileB.Dispose();
                _profileB = null;
            }
        }

        private void LoadProfileA()
        {
        }

        private void LoadProfileB()
        {
        }

        public void NotifyGameInit()
        {
            _pendingInit = true;
        }

        public void InitializeMissionManagers(ServerGameSession gameSession)
        {
        }

        /// <summary>
        /// Forwards a mission manager's event as the session's own MissionCompleted, with the
        /// session as sender.
        /// </summary>
        private void OnMissionCompleteHandler(object sender, MissionCompletedArgs e)
        {
            OnMissionComplete(e);
        }

        public void NotifyGameEnd()
        {
            _endGameNotified = true;
        }

        public void NotifyGameWinner(ActorType winner, CharacterClassType winnerClass, CharacterClassType loserClass, GameLostCause gameLostCause, int winnerRemainingLifePoints, int loserRemainingLifePoints)
        {
            // When the end-game process is skipped, each player gets a GameResultAvailable event
            // with the same cause. For example, a Player2 win raises Lose for Player1 and then Win
            // for Player2. This path ignores _gameHasBeenResolved, so a repeated call raises both
            // events again.
            if (_shouldSkipEndGameProcess)
            {
                _gameHasBeenResolved = true;

                GameResultInfos resultInfosForPlayerOne = new GameResultInfos()
                {
                    Cause = gameLostCause,
                    Player = ActorType.Player1,
                    Result = (winner == ActorType.Player1) ? GameResult.Win : GameResult.Lose
                };

                OnGameResultAvailable(new GameResultArgs() { Infos = resultInfosForPlayerOne });

                GameResultInfos resultInfosForPlayerTwo = new GameResultInfos()
                {
                    Cause = gameLostCause,
                    Player = ActorType.Player2,
                    Result = (winner == ActorType.Player2) ? GameResult.Win : GameResult.Lose
                };

                OnGameResultAvailable(new GameResultArgs() { Infos = resultInfosForPlayerTwo });

                return;
            }

            // Otherwise the first call builds a GameEndProcessor bound to this session and runs it
            // with all the winner details. Later calls only log an error and keep the first
            // processor.
            if (!_gameHasBeenResolved)
            {
                _gameEndProcessor = new GameEndProcessor(this);
                _gameEndProcessor.Execute(winner, winnerClass, loserClass, gameLostCause, winnerRemainingLifePoints, loserRemainingLifePoints);
                _gameHasBeenResolved = true;
            }
            else
            {
                Debug.LogError("ERROR: The end game process has been requested twice for the same game");
            }
        }

        public void CreateBotProfileA(string id)
        {
        }

        public void CreateSimulationBotA(string id, DeckHolder deck)
        {
        }

        public void CreateBotProfileB(string id)
        {
        }

        public void CreateMatchmakingBotProfile(string id, DeckHolder deck)
        {
        }

        public void CreateSimulationBotB(string id, DeckHolder deck)
        {
        }

        public void SetupDirectConnectionMatch(string storageKey, string playerIdA, string playerIdB, string refereeId)
        {
        }

        /// <summary>
        /// Checks A before B and B before the referee, so if ids coincide A wins. An id matching
        /// none of them gives Unknown.
        /// </summary>
        public ActorType DetermineHostedPlayer()
        {
            if (IsPlayerA)
                return ActorType.Player1;

            if (IsPlayerB)
                return ActorType.Player2;

            if (IsReferee)
                return ActorType.Server;

            return ActorType.Unknown;
        }

        /// <summary>
        /// Unsubscribes first so the handler runs at most once per subscription, then records
        /// success under the _pecs lock. On failure it logs the message and the ready flag stays
        /// false. ProfileBLoadCompletedHandler mirrors this for profile B.
        /// </summary>
        private void ProfileALoadCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            _profileA.LoadCompleted -= ProfileALoadCompletedHandler;

            lock (_pecs)
            {
                Debug.Log("ProfileALoadCompletedHandler");

                if (!e.success)
                {
                    Debug.LogError("ERROR: " + e.errorMessage);
                    return;
                }

                _isProfileALoaded = true;
            }
        }

        private void ProfileBLoadCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            _profileB.LoadCompleted -= ProfileBLoadCompletedHandler;

            lock (_pecs)
            {
                Debug.Log("ProfileBLoadCompletedHandler");

                if (!e.success)
                {
                    Debug.LogError("ERROR: " + e.errorMessage);
                    return;
                }

                _isProfileBLoaded = true;
            }
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a subscriber removed between
        /// the check and the call can't cause a null invocation. The session is passed as sender,
        /// and OnMissionComplete does the same.
        /// </summary>
        internal void OnGameResultAvailable(GameResultArgs e)
        {
            EventHandler<GameResultArgs> handler = GameResultAvailable;
            if (handler != null) handler(this, e);
        }

        internal void OnMissionComplete(MissionCompletedArgs e)
        {
            EventHandler<MissionCompletedArgs> handler = MissionCompleted;
            if (handler != null) handler(this, e);
        }
    }
}
