/*
 * Collects game statistics for one actor, the owner, during a game session. The constructor stores
 * the session references, reads the owner's class and fury card index from the game session, then
 * subscribes handlers to its events. The fury, move, hit and card-played handlers ignore events
 * from other actors and add to their counters. The mission handler records every completed mission
 * id with no actor check. Game end unsubscribes all handlers, so the counters are frozen from then
 * on.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Missions;
using Assets.Scripts.NetworkClasses;
using System.Collections.Generic;

namespace Assets.Scripts
{ 
    public class GameDataGatherer
    {
        protected readonly ActorType _owner;
        protected readonly NodeSession _nodeSession;
        protected readonly GameSession _gameSession;

        protected CharacterClassType _playerClass;
        /// <summary>
        /// Read once at construction and not updated by any event.
        /// </summary>
        protected int _furyCardIndex;
        protected int _furyCount;
        /// <summary>
        /// Sums damage rather than counting hits, so two hits of 3 and 5 damage give 8.
        /// </summary>
        protected int _hitCount;
        protected int _moveCount;
        protected int _playedCardsCount;
        /// <summary>
        /// Null until the first mission completes, then created on demand.
        /// </summary>
        protected List<int> _completedMissions;

        public GameDataGatherer(NodeSession nodeSession, GameSession gameSession, ActorType owner)
        {
            _nodeSession = nodeSession;     
            _gameSession = gameSession;
            _owner = owner;

            // Both calls are virtual and run from this base constructor, so an override runs
            // before a derived class's constructor body has assigned its own fields.
            InitializeGameData();           
            RegisterToGameSessionEvents();
        }
        
        public CharacterClassType PlayerClass
        {
            get { return _playerClass; }
        }

        public int FuryCardIndex
        {
            get { return _furyCardIndex; }
        }

        public int FuryCount
        {
            get { return _furyCount; }
        }

        public int HitCount
        {
            get { return _hitCount; }
        }

        public int MoveCount
        {
            get { return _moveCount; }
        }

        public int PlayedCardsCount
        {
            get { return _playedCardsCount; }
        }
        
        protected virtual void InitializeGameData()
        {
            _playerClass = _gameSession.GetCharacterClass(_owner);
            _furyCardIndex = _gameSession.GetAssociatedFuryCardIndex(_owner);
        }

        protected virtual void RegisterToGameSessionEvents()
        {
            _gameSession.RegisterGameStartedHandler(GameStartedHandler);
            _gameSession.RegisterGameEndedHandler(GameEndedHandler);
            _gameSession.RegisterFuryUnleashedHandler(FuryUnleashedHandler);
            _gameSession.RegisterMovesConsumedHandler(MovesConsumedHandler);
            _gameSession.RegisterHitReceived(HitReceivedHandler);
            _gameSession.RegisterCardPlayedHandler(CardPlayedHandler);
            _gameSession.RegisterMissionCompletedHandler( MissionCompletedHandler );
        }

        /// <summary>
        /// Must pass the same handler methods used in registration so the session can remove each
        /// subscription.
        /// </summary>
        protected virtual void UnRegisterToGameSessionEvents()
        {
            _gameSession.UnregisterGameStartedHandler(GameStartedHandler);
            _gameSession.UnregisterGameEndedHandler(GameEndedHandler);
            _gameSession.UnregisterFuryUnleashedHandler(FuryUnleashedHandler);
            _gameSession.UnregisterMovesConsumedHandler(MovesConsumedHandler);
            _gameSession.UnregisterHitReceived(HitReceivedHandler);
            _gameSession.UnregisterCardPlayedHandler(CardPlayedHandler);
           _gameSession.UnregisterMissionCompletedHandler( MissionCompletedHandler );
        }

        protected virtual void GameStartedHandler(object sender, GameStartedArgs e)
        {

        }
        
        protected virtual void GameEndedHandler(object sender, GameEndedArgs e)
        {
            // After this no handler of this instance is called again, including the private
            // mission handler.
            UnRegisterToGameSessionEvents();
        }

        protected virtual void FuryUnleashedHandler(object sender, FuryUnleashedArgs e)
        {
            if (e.EventActor != _owner)
                return;

            _furyCount++;
        }

        protected virtual void MovesConsumedHandler(object sender, MovesConsumedArgs e)
        {
            if (e.EventActor != _owner)
                return;

            // Adds the event's amount, so consuming 2 moves then 3 moves gives 5.
            _moveCount += e.Amount ;
        }

        protected virtual void HitReceivedHandler(object sender, HitReceivedArgs e)
        {
            if (e.EventActor != _owner)
                return;

            _hitCount += e.InitialDamage ;
        }

        protected virtual void CardPlayedHandler(object sender, CardPlayedArgs e)
        {
            if (e.EventActor != _owner)
                return;

            // Counts each played card once, whatever its cost or effect.
            _playedCardsCount++ ;
        }

        private void MissionCompletedHandler(object sender, MissionCompletedArgs e)
        {
            // Created on first use so a game with no completed missions never allocates the list.
            if( _completedMissions == null )
            {
                _completedMissions = new List<int>();
            }

            _completedMissions.Add( e.MissionId );
        }
    }
}
