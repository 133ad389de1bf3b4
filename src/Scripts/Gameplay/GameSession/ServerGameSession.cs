/*
 * Runs the authoritative side of a game session. The constructor gives each player a
 * full-knowledge game zone and subscribes to gameplay events and player reconnection, and Dispose
 * removes the reconnection subscription. Each update first runs the base update. Then, while the
 * game is unfinished and this instance is the referee or a local solo game, it enforces timeouts
 * by feeding commands into OnGameCommand in a player's name or by raising a game loss. A
 * reconnection resends both time banks to everyone.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using NodeSessionManager = Assets.Scripts.NetworkClasses.NodeSessionManager;
using Random = System.Random;

#region Using Directives

#endregion

namespace Assets.Scripts
{
    public class ServerGameSession : GameSession
    {
        #region constructors

        public ServerGameSession(int giuid) : base(giuid)
        {
            _nodeSession = NodeSessionManager.GetByGIuid(giuid);
            // Index 0 pairs with Player1 and _characters[0], and index 1 with Player2 and
            // _characters[1]. The checks below read _timeBanks with the same indexing.
            _gameZones = new GameZone[2]; _gameZones[0] = new FullKnowledgeGameZone(giuid,
                                                                          ActorType.Player1,
                                                                          _characters[0],
                                                                          _cardFactory);
            _gameZones[1] = new FullKnowledgeGameZone(giuid,
                                                      ActorType.Player2,
                                                      _characters[1],
                                                      _cardFactory); ListenGameplayEvents();
            RegisterPlayerReconnectedHandler(PlayerReconnectedHandler);
        }
        #endregion

        #region methodsgame

        public override void Dispose()
        {
            UnregisterPlayerReconnectedHandler(PlayerReconnectedHandler);
            base.Dispose();
        }

        private void PlayerReconnectedHandler(object sender, PlayerNetworkActivityChangedArgs e)
        {
            // Pushes both current time banks to all players, so a client that reconnects receives
            // up-to-date values.
            var infosCommand = new SynchronizeInfosCommand { P1TimeBank = _timeBanks[0], P2TimeBank = _timeBanks[1] };
            SendInitiatedServerCommand(infosCommand, ActorType.AllPlayers);
        }

        public void Update(double time)
        {
            UpdateHandler(this, null);
        }

        protected override void UpdateHandler(object sender, EventArgs e)
        {
            // The base update runs first, and the forcing checks run only on the referee or in a
            // local solo game.
            base.UpdateHandler(sender, e);
            if (IsGameFinished()) return;
            if (Menu.IsReferee() || Menu.IsSoloGameInLocal())
            {
                CheckIfMulliganMustBeForced();
                CheckIfTurnEndMustBeForced();
                CheckIfGameLossMustBeForced();
            }
        }

        protected void CheckIfMulliganMustBeForced()
        {
            if (CurrentGameState != GameState.WaitingForMulligan) return;
            // For example, at 34999 ms in the mulligan state nothing happens, and from 35000 ms on
            // each player who has not yet chosen gets a forced mulligan.
            if (_currentStateAccumulatedTimeInMilliseconds < 35000) return;
            if (HasAlreadyPerformedMulligan(ActorType.Player1) &&
                HasAlreadyPerformedMulligan(ActorType.Player2)) return;

            ForceMulliganForPlayer(ActorType.Player1);
            ForceMulliganForPlayer(ActorType.Player2);
        }

        private void ForceMulliganForPlayer(ActorType player)
        {
            if (HasAlreadyPerformedMulligan(player)) return;

            // The empty RerolledCardsId list submits the mulligan on the player's behalf with no
            // cards rerolled.
            var mull = new MulliganCommand()
            {
                Sender = player,
                Receiver = ActorType.Server,
                RerolledCardsId = new List<int>()
            };
            OnGameCommand(mull);
        }

        protected void CheckIfTurnEndMustBeForced()
        {
            if (CurrentGameState != GameState.GameStarted) return;
            // This allows one second beyond the turn length. With a 60000 ms turn, the end is
            // forced once 61000 ms have accumulated in GameStarted.
            if (_currentStateAccumulatedTimeInMilliseconds < (_activePlayerTurnDurationInMilliseconds + 1000)) return;

            var endTurnCommand = new EndTurnCommand()
            {
                Sender = ActivePlayer,
                Receiver = ActorType.Server,
                ActualTargetPlayer = ActivePlayer,
                ForcedByServer = true
            };
            Debug.Log("Force end turn : " + endTurnCommand.Sender);
            OnGameCommand(endTurnCommand);
        }

        protected void CheckIfGameLossMustBeForced()
        {
            // Only a time bank strictly below -2 counts. For example, -2.5 triggers the loss but
            // exactly -2 does not.
            bool p1HasAlreadyConnected = _timeBanks[0] < -2f;
            bool p2HasAlreadyConnected = _timeBanks[1] < -2f;
            if (p1HasAlreadyConnected || p2HasAlreadyConnected)
            {
                ActorType eventActor;
                if (p1HasAlreadyConnected && p2HasAlreadyConnected)
                {
                    // When both players qualify, Next(2) yields 0 or 1, so each player is equally
                    // likely to be picked as the event actor.
                    int rand = _rng.Next(2);
                    eventActor = rand == 0 ? ActorType.Player1 : ActorType.Player2;
                }
                else if (p1HasAlreadyConnected)
                {
                    eventActor = ActorType.Player1;
                }
                else eventActor = ActorType.Player2;
                OnGameLost(this, new GameLostArgs() { EventActor = eventActor, Cause = GameLostCause.Disconnection });
            }

        }

        /// <summary>
        /// Exposes the session's random generator, the same instance used for the tiebreak above.
        /// </summary>
        public Random GetRNG()
        {
            return _rng;
        }
        #endregion
    }
}
