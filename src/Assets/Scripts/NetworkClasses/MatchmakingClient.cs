/*
 * Runs one matchmaking round from request to game start. Init captures the mode and classes,
 * creates an online service and posts the request. The response callback either raises one of the
 * failure events or builds a MatchInfo, fills the shared NodeSessionManager session, creates the
 * gateway and launches the game. After a match, a coroutine hosted on the network prefab checks
 * each frame until the session reports a pending game init, then raises GameReady. Every outcome,
 * including a cancel, sends a tracking event whose Duration counts seconds since the request was
 * sent.
 */
using System;
using System.Collections;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    public class MatchmakingClient
    {
        /// <summary>
        /// Set only by Init; _opponentClass stays CharacterClassType.None when the caller omits it.
        /// </summary>
        private GameMode _gameMode;
        private CharacterClassType _playerClass;
        private CharacterClassType _opponentClass;
        /// <summary>
        /// Read from the menu session in Init; its token goes to the request and the gateway, its
        /// id to the session, and its Elo and Rank to tracking.
        /// </summary>
        private NodeProfile _playerProfile;

        /// <summary>
        /// Created in Init and released in Dispose; every request and cancel goes through this one
        /// instance.
        /// </summary>
        private NodeOnlineService _onlineService;

        /// <summary>
        /// This class is not a component, so coroutines are started and stopped on this object
        /// instead.
        /// </summary>
        private NetworkPrefab _networkPrefab = NetworkPrefabManager.Default;

        /// <summary>
        /// Set by StartWaitForNodeSignal and cleared only by StopWaitForNodeSignal, so it stays
        /// non-null even after the coroutine ends on its own.
        /// </summary>
        private IEnumerator _waitForNodeSignalCoroutine;

        /// <summary>
        /// Public delegate fields; each is raised through a null-checked Trigger method with this
        /// client as sender.
        /// </summary>
        public EventHandler<MatchInfo> MatchFound;
        public EventHandler MatchNotFound;
        public EventHandler ServerInPremaintenance;
        public EventHandler NoProfileServer;
        public EventHandler NoGameServer;
        public EventHandler MatchmakingCancelled;
        public EventHandler GameReady;

        /// <summary>
        /// Start of the wait that GetWaitTime measures for every tracking event.
        /// </summary>
        private DateTime _matchamkingRequestStart;

        /// <summary>
        /// Requests start immediately, so subscribe to the result delegates before calling Init.
        /// </summary>
        public void Init(GameMode gameMode, CharacterClassType playerClass, CharacterClassType opponentClass = CharacterClassType.None)
        {
            _gameMode = gameMode;
            _playerClass = playerClass;
            _opponentClass = opponentClass;

            _onlineService = OnlineServiceLocator.CreateOnlineService();

            _playerProfile = Menu.ClientProfileSession.Profile;

            RegisterForMatchMaking();
        }

        /// <summary>
        /// Cancels pending requests before the service is deleted, then stops the wait coroutine if
        /// it is running.
        /// </summary>
        public void Dispose()
        {
            _onlineService.CancelAllRequests();

            OnlineServiceLocator.DeleteOnlineService(_onlineService);

            StopWaitForNodeSignal();
        }

        public void Update()
        {
        }

        /// <summary>
        /// Builds the request from the fields set in Init and the current menu session and deck.
        /// </summary>
        private void RegisterForMatchMaking()
        {
            MatchmakingRequest data = new MatchmakingRequest()
            {
                token = _playerProfile.token,
                gameMode = _gameMode,
                username = Menu.ClientProfileSession.Username,
                playerClass = _playerClass,
                opponentClass = _opponentClass,
                deckId = DeckManager.Default.LocalPlayerDeck.Id.ToString()
            };

            // Clearing earlier requests first leaves this as the only pending request whose
            // callback can fire.
            _onlineService.CancelAllRequests();

            // The timeout argument is 15*60*1000 = 900000.
            OnlineRequest request = _onlineService.createNewRequest(
                "matchmaking/v1/request", BestHTTP.HTTPMethods.Post, data,
                new OnlineCallback(OnMatchmakingRequestComplete),
                15*60*1000);
            request.AddHeaderVariable("Content-Type", "application/json");

            _onlineService.Request(request);

            // Taken after the request is queued, so Duration excludes the time spent building it.
            _matchamkingRequestStart = DateTime.UtcNow;
        }

        /// <summary>
        /// Handles three outcomes: success with a valid match, success with a bad or error payload,
        /// and transport failure mapped by error code.
        /// </summary>
        private void OnMatchmakingRequestComplete(OnlineRequest request, object data)
        {
            if (request.Success)
            {
                MatchmakingResponse response = null;
                try
                {
                    fsSerializer serializer = new fsSerializer();
                    // AssertSuccess throws when deserialization fails, so a bad payload lands in
                    // the catch block.
                    serializer.TryDeserialize(data as fsData, ref response).AssertSuccess();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                    // Returning here keeps the still-null response from being read below.
                    SendErrorMatchmakingEvent(NOSEC.MATCHMAKING_DESERIALIZATION_ERROR);
                    TriggerMatchNotFound();
                    return;
                }

                // The HTTP call succeeded, but a non-zero ErrorCode from the server still means no
                // match.
                if (response.ErrorCode != 0)
                {
                    Debug.LogError(response.ErrorMessage);
                    SendErrorMatchmakingEvent(NOSEC.MATCHMAKING_MATCH_NOT_FOUND);
                    TriggerMatchNotFound();
                }
                else
                {
                    PrepareGameLaunch(response.Data);
                }
            }
            else
            {
                NodeOnlineServiceError error = data as NodeOnlineServiceError;
                if (error != null)
                {
                    // Sent before the switch, so every failure code is tracked, including those
                    // that end up as MatchNotFound.
                    SendErrorMatchmakingEvent(error.code);
                    switch (error.code)
                    {
                        case NOSEC.PREMAINTENANCE:
                            {
                                TriggerServerInPremaintenance();
                                break;
                            }
                        case NOSEC.NO_PROFILE_SERVER_AVAILABLE:
                            TriggerNoProfileServer();
                            break;
                        case NOSEC.NO_GAME_SERVER_AVAILABLE:
                            TriggerNoGameServer();
                            break;
                        // Any other code is shown to listeners as a plain MatchNotFound.
                        default:
                            TriggerMatchNotFound();
                            break;
                    }
                }
                else
                {
                    // A failure payload that is not a NodeOnlineServiceError is tracked as
                    // UNKNOWN.
                    SendErrorMatchmakingEvent(NOSEC.UNKNOWN);
                    TriggerMatchNotFound();
                }
            }
        }

        /// <summary>
        /// MatchFound handlers run before the session fields are filled, so they see the session as
        /// it was before this match.
        /// </summary>
        private void PrepareGameLaunch(MatchmakingResult result)
        {
            DeckHolder deck = DeckManager.Default.LocalPlayerDeck;

            // The local class comes from the deck, not from the class passed to Init; with no deck
            // it is None.
            CharacterClassType playerClass = deck != null ? deck.Class : CharacterClassType.None;

            MatchInfo info = new MatchInfo()
            {
                LocalPlayerName = Menu.ClientProfileSession.Username,
                LocalPlayerCharacterClass = playerClass,

                OpponentName = result.OpponentName,
                OpponentCharacterClass = result.OpponentClassType,
                OpponentDeckId = result.OpponentDeckId.ToString(),
                OpponentType = result.OpponentType,
                OpponentRank = result.TrackingInfo.OpponentRank,
                OpponentPosition = result.TrackingInfo.OpponentPosition,
                Arena = result.Arena,
                IsTutorial = false
            };

            TriggerMatchFound(info);

            SendSuccessMatchmakingEvent(result);

            // Unity runs a coroutine up to its first yield inside StartCoroutine, so the first
            // IsGameInitPending check happens here, before NotifyGameInit. Later checks run at the
            // end of each following frame.
            StartWaitForNodeSignal();

            // The shared session must hold both player ids, the referee and the storage key before
            // NotifyGameInit is called.
            NodeSession session = NodeSessionManager.Default;
            session.CurrentPlayerId = _playerProfile.id;
            session.PlayerIdA = result.PlayerIdA;
            session.PlayerIdB = result.PlayerIdB;
            session.RefereeId = result.RefereeId;
            session.StorageKey = result.StorageKey;
            session.OpponentDeckId = result.OpponentDeckId.ToString();
            session.OpponentType = result.OpponentType;
            session.NotifyGameInit();

            // The cast throws InvalidCastException if the default gateway is not a
            // NodeNetworkGateway.
            NetworkGatewayManager.CreateDefaultGateway();
            ((NodeNetworkGateway)NetworkGatewayManager.Default).PlayerToken = _playerProfile.token;

            Menu.InitializeGameBasedOnExecMode();
        }

        /// <summary>
        /// Only cancels requests and reports; the service and coroutine stay alive until Dispose.
        /// </summary>
        public void StartCancel()
        {
            _onlineService.CancelAllRequests();

            SendCancelMatchmakingEvent();

            TriggerMatchmakingCancelled();
        }

        #region WaitForNodeSignal

        /// <summary>
        /// Because the field is not reset when the coroutine finishes, a second start needs
        /// StopWaitForNodeSignal first.
        /// </summary>
        private void StartWaitForNodeSignal()
        {
            if (_waitForNodeSignalCoroutine != null)
            {
                throw new Exception("WaitForNodeSignal shouldn't be started multiple time.");
            }

            _waitForNodeSignalCoroutine = WaitForNodeSignal();
            _networkPrefab.StartCoroutine(_waitForNodeSignalCoroutine);
        }

        private void StopWaitForNodeSignal()
        {
            if (_waitForNodeSignalCoroutine == null)
            {
                return;
            }

            _networkPrefab.StopCoroutine(_waitForNodeSignalCoroutine);
            _waitForNodeSignalCoroutine = null;
        }

        /// <summary>
        /// Polls the session flag once per frame and stops after raising GameReady once.
        /// </summary>
        private IEnumerator WaitForNodeSignal()
        {
            while (true)
            {
                if (NodeSessionManager.Default.IsGameInitPending)
                {
                    TriggerGameReady();
                    yield break;
                }

                yield return new WaitForEndOfFrame();
            }
        }

        #endregion

        /// <summary>
        /// Only Pvp uses the data type carrying the opponent's Elo, rank, VIP status and prior
        /// result. Pve, PvpFallback and Unknown all send the solo type without them.
        /// </summary>
        private void SendSuccessMatchmakingEvent(MatchmakingResult matchmakingResult)
        {
            MatchmakingOutcome outcome = GetOutcome(matchmakingResult.OpponentType);
            if (outcome == MatchmakingOutcome.Pvp)
            {
                PvpSucessMatchmakingOutcomeData data = new PvpSucessMatchmakingOutcomeData
                {
                    TicketId = matchmakingResult.StorageKey,
                    Outcome = outcome,
                    RequestedGameMode = _gameMode,
                    PlayerElo = (int)_playerProfile.Elo,
                    PlayerRank = _playerProfile.Rank,
                    PlayerVIPStatus = matchmakingResult.TrackingInfo.OwnerWasVip,
                    PlayerPriorResult = matchmakingResult.TrackingInfo.OwnerPriorResult,
                    PairedElo = matchmakingResult.TrackingInfo.OpponentElo,
                    PairedRank = matchmakingResult.TrackingInfo.OpponentRank,
                    PairedVIPStatus = matchmakingResult.TrackingInfo.OpponentWasWip,
                    PairedPriorResult = matchmakingResult.TrackingInfo.OpponentPriorResult,
                };

                SendMatchmakingEvent(data);
            }
            else
            {
                SoloSucessMatchmakingOutcomeData data = new SoloSucessMatchmakingOutcomeData()
                {
                    TicketId = matchmakingResult.StorageKey,
                    Outcome = outcome,
                    RequestedGameMode = _gameMode,
                    PlayerElo = (int)_playerProfile.Elo,
                    PlayerRank = _playerProfile.Rank,

                    PlayerVIPStatus = matchmakingResult.TrackingInfo.OwnerWasVip,
                    PlayerPriorResult = matchmakingResult.TrackingInfo.OwnerPriorResult,
                };

                SendMatchmakingEvent(data);
            }
        }

        /// <summary>
        /// Adds the fields common to every outcome type just before sending.
        /// </summary>
        private void SendMatchmakingEvent(BaseMatchmakingOutcomeData eventData)
        {
            eventData.ConnectionType = Globals.GetConnectionType();
            eventData.Region = BuildInfo.REGION;
            eventData.Duration = GetWaitTime();

            TrackingManager.SendEvent("custom.matchmaking.outcome", eventData);
        }

        private void SendCancelMatchmakingEvent()
        {
            ErrorMatchmakingOutcomeData data =
                new ErrorMatchmakingOutcomeData()
                {
                    TicketId = System.Guid.NewGuid().ToString(),
                    RequestedGameMode = _gameMode,
                    PbId = (int)NOSEC.MATCHMAKING_REQUEST_CANCELLED,
                    Outcome = MatchmakingOutcome.Cancel
                };

            SendMatchmakingEvent(data);
        }

        private void SendErrorMatchmakingEvent(NOSEC errorCode)
        {
            ErrorMatchmakingOutcomeData data =
                new ErrorMatchmakingOutcomeData()
                {
                    TicketId = System.Guid.NewGuid().ToString(),
                    RequestedGameMode = _gameMode,
                    PbId = (int)errorCode,
                    Outcome = MatchmakingOutcome.Error
                };

            SendMatchmakingEvent(data);
        }

        /// <summary>
        /// The order of checks matters: a bot in a solo mode is Pve, a bot in any other mode is
        /// PvpFallback, and a player is Pvp in any mode. Any other string, or null, gives Unknown.
        /// </summary>
        private MatchmakingOutcome GetOutcome(string opponentType)
        {
            if (GlobalConstants.IsSoloGameMode(_gameMode) && opponentType == MatchmakingOpponentType.BOT)
            {
                return MatchmakingOutcome.Pve;
            }
            if (opponentType == MatchmakingOpponentType.BOT)
            {
                return MatchmakingOutcome.PvpFallback;
            }
            if (opponentType == MatchmakingOpponentType.PLAYER)
            {
                return MatchmakingOutcome.Pvp;
            }

            return MatchmakingOutcome.Unknown;
        }

        private int GetWaitTime()
        {
            // Truncates to whole seconds, for example 90.7 seconds becomes 90.
            return (int)(DateTime.UtcNow - _matchamkingRequestStart).TotalSeconds;
        }

        #region Events

        /// <summary>
        /// The null check skips the call when nobody has subscribed and avoids a
        /// NullReferenceException; the other Trigger methods follow the same pattern.
        /// </summary>
        private void TriggerMatchFound(MatchInfo args)
        {
            if (MatchFound != null)
            {
                MatchFound(this, args);
            }
        }

        private void TriggerMatchNotFound()
        {
            if (MatchNotFound != null)
            {
                MatchNotFound(this, EventArgs.Empty);
            }
        }

        private void TriggerServerInPremaintenance()
        {
            if (ServerInPremaintenance != null)
            {
                ServerInPremaintenance(this, EventArgs.Empty);
            }
        }

        private void TriggerNoProfileServer()
        {
            if (NoProfileServer != null)
            {
                NoProfileServer(this, EventArgs.Empty);
            }
        }

        private void TriggerNoGameServer()
        {
            if (NoGameServer != null)
            {
                NoGameServer(this, EventArgs.Empty);
            }
        }

        private void TriggerMatchmakingCancelled()
        {
            if (MatchmakingCancelled != null)
            {
                MatchmakingCancelled(this, EventArgs.Empty);
            }
        }

        private void TriggerGameReady()
        {
            if (GameReady != null)
            {
                GameReady(this, EventArgs.Empty);
            }
        }

        #endregion

    }
}
