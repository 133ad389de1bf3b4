/*
 * Holds the rules state of one match and advances it by commands. OnGameCommand validates and
 * relays commands sent to the server, then runs the handler that _commandHandlers maps to the
 * command's exact runtime type; on the server it finally flushes queued sub-commands and sends a
 * NotifyIdleServerCommand. Actions launched by cards on the board go through OnActionLaunched into
 * _gameplayActionHandlers, which change Character, GameZone and Board objects and forward the
 * result to clients. Events raised by zones, characters, the board and the session itself are
 * funnelled into OnGameplayEvent, where on the server every card being played or equipped can
 * react. A timer tick keeps per-state time, per-player time banks and total game duration. Clone
 * builds a detached copy with its own zones, characters, board and handler tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Missions;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts
{
    public abstract class GameSession : IDisposable, ICloneable
    {
        #region Members

        /// <summary>
        /// Identifier handed to the constructor; it selects the gateway, node session, deck manager
        /// and Board for this match, and prefixes log lines when it is greater than zero.
        /// </summary>
        protected int _giuid;

        /// <summary>
        /// Every outgoing command passes through this gateway; a clone gets a new
        /// LocalNetworkGateway instead of sharing the original's, and its board and zones are
        /// pointed at that new gateway.
        /// </summary>
        protected NetworkGateway _networkGateway;

        protected NodeSession _nodeSession;

        protected DeckManager _deckManager;

        /// <summary>
        /// Spawned and started by InitializeTimer, stopped and restarted by the application pause
        /// and resume handlers, and handed back to TimerFactory by ClearTimer; a clone holds null
        /// here.
        /// </summary>
        protected Timer _timer;

        /// <summary>
        /// Round number: UpdateTurnNumber increments it only when the start player's turn begins,
        /// so both players' turns in one round share the same value.
        /// </summary>
        private int _turn;

        /// <summary>
        /// Created by InitializeRandom and handed to both game zones, so card draws and the
        /// server's random choices all consume the same sequence; it stays null until then, which
        /// CheckIfGameCanBeStarted treats as not ready.
        /// </summary>
        protected Random _rng;

        /// <summary>
        /// Seed last passed to InitializeRandom; it is written into a new replay file so the same
        /// sequence can be rebuilt when replaying.
        /// </summary>
        private int _seed;

        /// <summary>
        /// Finished turns per player, index 0 for Player1 and 1 for Player2; OnEndTurn increments
        /// the entry of the player whose turn just ended.
        /// </summary>
        private int[] _playedTurnCount = new int[2];

        /// <summary>
        /// Which side this instance plays (Server, Player1, Player2 or Invalid), assigned in
        /// OnInitializeCommand; many branches below run their network sends and rule resolution
        /// only when it is Server, and logging runs only when it is Invalid.
        /// </summary>
        protected ActorType _owner;

        protected ActorType _activePlayer = ActorType.Player1;

        /// <summary>
        /// Invalid means no starting player has been chosen; ForceStarterPlayer can preset it,
        /// otherwise CheckIfGameCanBeStarted draws it from _rng.
        /// </summary>
        private ActorType _startPlayer = ActorType.Invalid;

        /// <summary>
        /// Two characters, index 0 for Player1 and 1 for Player2; every per-player array in this
        /// class follows the same index rule.
        /// </summary>
        protected Character[] _characters = ArrayExtensions.InitializeArray<Character>(2);

        /// <summary>
        /// Set when an attack targets the player who is not active and cleared at the start of each
        /// turn; when still false at OnEndTurn, the ending player's guard is activated.
        /// </summary>
        private bool _hasActivePlayerPerfomedAggression;

        private GameState _currentGameState;

        /// <summary>
        /// DateTime.MinValue marks that no tick has been seen yet; the first tick only records its
        /// signal time and accumulates nothing.
        /// </summary>
        protected DateTime _lastTickTime = DateTime.MinValue;

        /// <summary>
        /// Milliseconds spent in the current GameState while both players are connected;
        /// ChangeCurrentState resets it to zero, and it drives both the 30000 ms mulligan countdown
        /// and the turn countdown.
        /// </summary>
        protected int _currentStateAccumulatedTimeInMilliseconds;

        /// <summary>
        /// Turn length used by ComputeTurnRemainingTime; the server picks 90000 or 10000 in
        /// StartNewTurn, and clients receive the value through NotifyTimerDataCommand.
        /// </summary>
        protected int _activePlayerTurnDurationInMilliseconds = 90000;

        /// <summary>
        /// Turn length shown to players, kept paired with the real duration: 30 with 90000 ms and
        /// 10 with 10000 ms.
        /// </summary>
        protected int _activePlayerDisplayedTurnDuration = 30;

        /// <summary>
        /// Two zones indexed like _characters; Clone rebuilds them as FullKnowledgeGameZone copies
        /// on a ServerGameSession and as IncompleteGameZone copies on any other session.
        /// </summary>
        protected GameZone[] _gameZones;

        private Board _board;

        /// <summary>
        /// One fury card per player, built by SetPlayerFury from a database index; an entry stays
        /// null until that player's fury is set.
        /// </summary>
        private Card[] _furys;

        /// <summary>
        /// Per-player readiness; a NotifyClientIsReadyCommand sets it, and on the server every
        /// StartNewTurn resets it to the negation of _waitFor.
        /// </summary>
        private bool[] _readyPlayer = new bool[2];

        /// <summary>
        /// Players whose readiness must be awaited before a turn counts as started; WaitFor only
        /// ever sets entries to true.
        /// </summary>
        private bool[] _waitFor = new bool[2];

        /// <summary>
        /// Set once a player's mulligan has been applied; the first turn starts when both entries
        /// are true.
        /// </summary>
        private bool[] _perfomedMulligan = new bool[2];

        /// <summary>
        /// Whether each player acted during their last turn; it starts true so the first turn gets
        /// the long duration, and StartNewTurn shortens the next turn of an inactive player to
        /// 10000 ms.
        /// </summary>
        protected bool[] _hasBeenActiveLastTurn = new bool[2];

        /// <summary>
        /// Selected fury database index per player; zero is the "not selected yet" value checked by
        /// HasAlreadySelectedFury and CheckIfGameCanBeStarted.
        /// </summary>
        private int[] _furyCardIndices = new int[2];

        /// <summary>
        /// Seconds of reconnection allowance per player, starting at 60; UpdateTimeBanks drains it
        /// while disconnected and refills it slowly while connected, and SynchronizeInfosCommand
        /// overwrites it with the server's values.
        /// </summary>
        protected float[] _timeBanks = new float[2];

        /// <summary>
        /// Seconds of play, grown by every tick until IsGameFinished reports true.
        /// </summary>
        private float _gameDuration;

        /// <summary>
        /// Flags of the attack being resolved; set when a hit sequence starts and reset to None
        /// once AttackEnded has been raised.
        /// </summary>
        private AttackFlags _currentAttackFlags;

        /// <summary>
        /// Replay reader or writer; non-null only for replay games, or when a replay file is
        /// created at game start, and closed when a loss is processed.
        /// </summary>
        private GameReplayer _replayer;

        protected ClientGameDataGatherer _dataGatherer;

        protected readonly CardFactory _cardFactory = new CardFactory();

        /// <summary>
        /// Number of GameResultAvailable callbacks received after a loss; when it reaches 2 the
        /// handler unsubscribes and the node session is told the game ended.
        /// </summary>
        private int _receivedGameResults;

        protected GameResultInfos _gameResults;

        /// <summary>
        /// Pending loss; non-null means a loss has been detected but not yet processed, which
        /// already makes IsGameFinished return true.
        /// </summary>
        private GameLostArgs _gameLostInfos;

        /// <summary>
        /// True while OnGameCommand runs; a loss raised meanwhile is stored and processed only
        /// after the command's handler and relays have finished.
        /// </summary>
        private bool _commandBeingProcessed;

        /// <summary>
        /// Server notifications produced while a command is handled (burn effect consumption) are
        /// collected here and sent after the command itself has been relayed, then the list is
        /// cleared.
        /// </summary>
        private List<GameCommand> _commandsQueue = new List<GameCommand>();

        /// <summary>
        /// Replay files are created at game start only when this is false and the game is neither a
        /// replay nor a tutorial.
        /// </summary>
        protected bool _ignoreReplayCreation = true;

        /// <summary>
        /// Marks a throwaway session: a character's death does not end the game, and the flag is
        /// passed to the characters' turn start and end hooks.
        /// </summary>
        private bool _temporary;

        /// <summary>
        /// True when the last resolution on the server involved a random choice; cleared at the
        /// start of each server-bound command and set by OnRandomnessOccured.
        /// </summary>
        private bool _randomResultInLastResolution;

        /// <summary>
        /// Exact command type to handler; filled by RegisterCommandHandlers and rebuilt for clones
        /// because the copied lambdas would call into the original instance.
        /// </summary>
        private Dictionary<Type, Action<GameCommand>> _commandHandlers = new Dictionary<Type, Action<GameCommand>>();

        /// <summary>
        /// Exact gameplay action type to handler; rebuilt for clones for the same reason as
        /// _commandHandlers.
        /// </summary>
        private Dictionary<Type, Action<GameplayAction>> _gameplayActionHandlers = new Dictionary<Type, Action<GameplayAction>>();

        /// <summary>
        /// Actions launched on the server since the current command began; OnGameCommand resets it,
        /// and at 15 OnGameplayEvent stops passing events to cards.
        /// </summary>
        private int _actionsCount = 0;

        #endregion
        #region Events

        /// <summary>
        /// Events owned by the session itself; MemberwiseClone copies their delegate fields, so
        /// OnAfterClone sets each of them back to null before re-subscribing.
        /// </summary>
        public event EventHandler<MulliganPerformedArgs> MulliganPerformed;

        public event EventHandler<AttackStartedArgs> AttackStarted;

        public event EventHandler<AttackEndedArgs> AttackEnded;

        public event EventHandler<FuryUnleashedArgs> FuryUnleashed;

        public event EventHandler<WeaponModifiedArgs> WeaponModified;

        public event EventHandler<PlayerTurnBeganArgs> PlayerTurnBegan;

        public event EventHandler<PlayerTurnEndedArgs> PlayerTurnEnded;

        public event EventHandler<GameStartedArgs> GameStarted;

        public event EventHandler<GameEndedArgs> GameEnded;

        public event EventHandler<MissionCompletedArgs> MissionCompleted;

        public event EventHandler<CardBurnEffectConsumedArgs> CardBurnEffectConsumed;

        public event EventHandler<CardEffectTriggeredArgs> CardEffectTriggered;

        #endregion
        #region Ctor

        /// <summary>
        /// Builds a session bound to the services registered for giuid; the two time banks start at
        /// 60 seconds and both players are marked active so the first turn is a full-length one.
        /// </summary>
        protected GameSession(int giuid)
        {
            _giuid = giuid;

            // These lookups and the new Board must exist before the handler tables and the timer,
            // since handlers and ticks read them.
            _networkGateway = NetworkGatewayManager.GetByGIuid(giuid);
            _nodeSession = NodeSessionManager.GetByGIuid(giuid);
            _deckManager = DeckManager.GetByGIuid(giuid);
            _board = new Board(giuid);

            // Characters learn which player they belong to before any event from them reaches the
            // session.
            _characters[0].RegisterOwner(ActorType.Player1);
            _characters[1].RegisterOwner(ActorType.Player2);

            RegisterCommandHandlers();
            RegisterGameplayActionHandlers();

            // Creates the empty two-slot fury array; the fury cards themselves are generated later
            // from the selected indices.
            InitializeFurys();

            _timeBanks[0] = 60;
            _timeBanks[1] = 60;

            // The timer starts here, so ticks, and their connection and time-bank bookkeeping,
            // begin as soon as the session exists.
            InitializeTimer();

            _hasBeenActiveLastTurn[0] = true;
            _hasBeenActiveLastTurn[1] = true;
        }

        /// <summary>
        /// Undoes the gameplay event subscriptions, stops observing actions of the fury cards and
        /// gives the timer back to the factory; the application supervisor subscriptions are
        /// removed by ClearTimer.
        /// </summary>
        public virtual void Dispose()
        {
            ClearGameplayEvents();
            ClearFurys();
            ClearTimer();
        }

        /// <summary>
        /// Copies the session and recreates the references it owns
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies every field shallowly, so each per-player value array is
            // cloned to let the copy's counters and flags diverge from the original's.
            GameSession gameSession = (GameSession)base.MemberwiseClone();
            gameSession._playedTurnCount = (int[])_playedTurnCount.Clone();
            gameSession._readyPlayer = (bool[])_readyPlayer.Clone();
            gameSession._waitFor = (bool[])_waitFor.Clone();
            gameSession._perfomedMulligan = (bool[])_perfomedMulligan.Clone();
            gameSession._hasBeenActiveLastTurn = (bool[])_hasBeenActiveLastTurn.Clone();
            gameSession._furyCardIndices = (int[])_furyCardIndices.Clone();
            gameSession._timeBanks = (float[])_timeBanks.Clone();
            // Reference fields still point at the original's objects at this point; OnAfterClone
            // replaces them.
            gameSession.OnAfterClone();
            return gameSession;
        }

        /// <summary>
        /// Order matters: copied event delegates are dropped first, then owned objects are replaced
        /// with copies, and only then does the clone subscribe to its own zones, characters and
        /// board and re-register the cards already on board.
        /// </summary>
        private void OnAfterClone()
        {
            //non deep copy shallow copy : remove subscription
            ResetAllEventHandlers();

            ResetReferencesOnOtherClasseInstances();

            ListenGameplayEvents();
            // Runs OnCardEnteredBoard for each occupied slot of the cloned zones, which restamps
            // PlayedTurn with _turn, spawns traps on the cloned board and, when the owner is
            // Server, observes each card's actions.
            ListenCardOnBoardGameplayEvents(ActorType.Player1);
            ListenCardOnBoardGameplayEvents(ActorType.Player2);
        }

        private void ResetAllEventHandlers()
        {
            MulliganPerformed = null;
            AttackStarted = null;
            AttackEnded = null;
            FuryUnleashed = null;
            WeaponModified = null;
            PlayerTurnBegan = null;
            PlayerTurnEnded = null;
            GameStarted = null;
            GameEnded = null;
            MissionCompleted = null;
            CardBurnEffectConsumed = null;
            CardEffectTriggered = null;
        }

        /// <summary>
        /// Replaces every reference the clone shares with the original: services not needed by a
        /// copy become null, the command queue and network gateway are new, and zones, characters
        /// and board are cloned and rewired to each other.
        /// </summary>
        private void ResetReferencesOnOtherClasseInstances()
        {
            _networkGateway = new LocalNetworkGateway();
            _nodeSession = null;
            _deckManager = null;
            _timer = null;
            _furys = null;
            _commandsQueue = new List<GameCommand>();
            _replayer = null;
            _dataGatherer = null;
            _gameResults = null;
            _gameLostInfos = null;

            // New fury cards are generated from the copied indices, each with a fresh id from
            // _cardFactory.
            InitializeFurys();
            SetPlayerFury(ActorType.Player1, _furyCardIndices[0]);
            SetPlayerFury(ActorType.Player2, _furyCardIndices[1]);

            // With DeterministicRandom the clone's generator comes from Clone on the original's
            // generator; otherwise it gets a new seed from a Guid hash, so random outcomes in the
            // copy need not match the original's.
            if (DebugConstants.DeterministicRandom)
            {
                _rng = ((Random)_rng).Clone();
            }
            else
            {
                _rng = new Random(Guid.NewGuid().GetHashCode());
            }

            // The cloned board is pointed at the clone's gateway so board messages from the copy
            // go through it.
            _board = (Board)_board.Clone();
            _board.SetNetworkGateway(_networkGateway);

            // The old array is kept in a local so each character can be cloned from it into a new
            // array owned by the copy.
            Character[] charactersCopy = _characters;
            _characters = new Character[2];
            for (int i = 0; i < 2; i++)
            {
                _characters[i] = (Character)charactersCopy[i].Clone();
            }

            GameZone[] gameZonesCopy = _gameZones;
            _gameZones = new GameZone[2];
            for (int i = 0; i < 2; ++i)
            {
                // Zone copies keep the knowledge level of the session type: full knowledge on the
                // server, incomplete on clients.
                if (this is ServerGameSession)
                {
                    _gameZones[i] = (FullKnowledgeGameZone)gameZonesCopy[i].Clone();
                }
                else
                {
                    _gameZones[i] = (IncompleteGameZone)gameZonesCopy[i].Clone();
                }
                // Each cloned zone is rebound to the cloned character, the clone's gateway and the
                // clone's generator so the copy never touches the original's objects.
                _gameZones[i].SetCharacter(_characters[i]);
                _gameZones[i].SetNetworkGateway(_networkGateway);
                _gameZones[i].Random = _rng;
            }
            // The copied dictionaries hold lambdas bound to the original instance's methods; fresh
            // tables are filled so dispatch changes the clone, and new instances are needed
            // because Dictionary.Add throws on an existing key.
            _commandHandlers = new Dictionary<Type, Action<GameCommand>>();
            _gameplayActionHandlers = new Dictionary<Type, Action<GameplayAction>>();
            RegisterCommandHandlers();
            RegisterGameplayActionHandlers();
        }

        /// <summary>
        /// Replays a CardPlayed event for every card already in a slot of that player's zone; empty
        /// slots are skipped.
        /// </summary>
        private void ListenCardOnBoardGameplayEvents(ActorType player)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            IEnumerable<Slot> cardSlots = gameZone.Slots;
            foreach (Slot slot in cardSlots)
            {
                if (slot.Card != null)
                {
                    OnCardEnteredBoard(new CardPlayedArgs() { Card = slot.Card });
                }
            }
        }

        #endregion
        #region Public API

        #region Public Getters

        public NodeSession nodeSession
        {
            get
            {
                return _nodeSession;
            }
        }

        public NetworkGateway NetworkGateway
        {
            get
            {
                return _networkGateway;
            }
        }

        /// <summary>
        /// Arguments that are false leave the current flags untouched, so this can add players to
        /// wait for but cannot clear one.
        /// </summary>
        public void WaitFor(bool player1, bool player2)
        {
            if (player1)
            {
                _waitFor[0] = true;
            }

            if (player2)
            {
                _waitFor[1] = true;
            }
        }

        public ActorType Owner
        {
            get { return _owner; }
        }

        public Random Random
        {
            get { return _rng; }
        }

        public ActorType ActivePlayer
        {
            get { return _activePlayer; }
        }

        public GameState CurrentGameState
        {
            get { return _currentGameState; }
        }

        public int CurrentTurn
        {
            get { return _turn; }
        }

        public AttackFlags CurrentAttackFlags
        {
            get { return _currentAttackFlags; }
        }

        /// <summary>
        /// Pile getters route through GetCardsPile with a selector, so every pile is read from the
        /// zone chosen by GetAssociatedGameZone.
        /// </summary>
        public IEnumerable<Card> GetDrawPile(ActorType player)
        {
            return GetCardsPile(gameZone => gameZone.DrawPile, player);
        }

        public IEnumerable<Card> GetHand(ActorType player)
        {
            return GetCardsPile(gameZone => gameZone.Hand, player);
        }

        public IEnumerable<Card> GetWoundPile(ActorType player)
        {
            return GetCardsPile(gameZone => gameZone.WoundPile, player);
        }

        public IEnumerable<Card> GetTrashPile(ActorType player)
        {
            return GetCardsPile(gameZone => gameZone.TrashPile, player);
        }

        /// <summary>
        /// Counts by enumerating the hand sequence returned by GetHand.
        /// </summary>
        public int GetCardsInHandCount(ActorType player)
        {
            return GetHand(player).Count();
        }

        /// <summary>
        /// This method must not be called directly. Use the GetCardCollection wrappers
        /// </summary>
        /// <param name="getFunction"></param>
        /// <param name="player"></param>
        /// <returns></returns>
        private IEnumerable<Card> GetCardsPile(Func<GameZone, IEnumerable<Card>> getFunction, ActorType player)
        {
            GameZone gameZone = GetAssociatedGameZone(player);

            IEnumerable<Card> collection = getFunction(gameZone);

            return collection;
        }

        /// <summary>
        /// Maps a pile type to its getter; any type outside the four listed falls back to the draw
        /// pile.
        /// </summary>
        private IEnumerable<Card> GetCardsPile(ActorType player, CardPileType pileType)
        {
            switch (pileType)
            {
                case CardPileType.DrawPile:
                    return GetDrawPile(player);
                case CardPileType.Hand:
                    return GetHand(player);
                case CardPileType.TrashPile:
                    return GetTrashPile(player);
                case CardPileType.WoundPile:
                    return GetWoundPile(player);
                default:
                    return GetDrawPile(player);
            }
        }

        public bool HasActivePlayerPerfomedAggression
        {
            get { return _hasActivePlayerPerfomedAggression; }
        }

        /// <summary>
        /// CardType.Any matches every card, so the check then only asks whether the pile has any
        /// card; an empty pile always gives false.
        /// </summary>
        public bool HasPlayerValidCardTypeInGivenPile(ActorType player, CardType cardType, CardPileType pile)
        {
            IEnumerable<Card> cardCollection = GetCardsPile(player, pile);

            return cardCollection.Any((card) => cardType == CardType.Any || card.CardType == cardType);
        }

        public bool HasPlayerCardInSlot(ActorType player, SlotType slotType)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.HasCardInSlot(slotType);
        }

        /// <summary>
        /// Applies the same maximum to both zones.
        /// </summary>
        public void ForceHandSize(int size)
        {
            foreach (GameZone gameZone in _gameZones)
            {
                gameZone.MaximumHandSize = size;
            }
        }

        public void ForceCharacterHitPoints(ActorType player, int life)
        {
            Character character = GetAssociatedCharacter(player);
            character.SetHitPoints(life);
        }

        /// <summary>
        /// Only Player1 and Player2 are accepted; any other value is ignored and the starting
        /// player stays as it was.
        /// </summary>
        public void ForceStarterPlayer(ActorType player)
        {
            if (player == ActorType.Player1 || player == ActorType.Player2)
            {
                _startPlayer = player;
            }
        }

        public IEnumerable<Slot> GetSlots(ActorType player)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.Slots;
        }

        /// <summary>
        /// Any value other than Player1, including Server or Invalid, maps to the Player2 zone.
        /// </summary>
        private GameZone GetAssociatedGameZone(ActorType player)
        {
            return player == ActorType.Player1 ? _gameZones[0] : _gameZones[1];
        }

        /// <summary>
        /// Returns null unless this session's owner is Server, and also when the zone is not a
        /// FullKnowledgeGameZone.
        /// </summary>
        private FullKnowledgeGameZone GetAssociatedServerGameZone(ActorType player)
        {
            if(_owner != ActorType.Server)
            {
                return null;
            }

            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone as FullKnowledgeGameZone;
        }


        private Character GetAssociatedCharacter(ActorType player)
        {
            return player == ActorType.Player1 ? _characters[0] : _characters[1];
        }

        #endregion
        #region Public Getters on state and player infos

        public bool HasAlreadyPerformedMulligan(ActorType player)
        {
            return player == ActorType.Player1 ? _perfomedMulligan[0] : _perfomedMulligan[1];
        }

        /// <summary>
        /// Relies on zero meaning "no fury chosen".
        /// </summary>
        public bool HasAlreadySelectedFury(ActorType player)
        {
            return GetAssociatedFuryCardIndex(player) != 0;
        }

        /// <summary>
        /// The mulligan window is 30000 ms of accumulated state time, clamped at zero; for example
        /// after 12500 ms it returns 17.5 seconds.
        /// </summary>
        public float ComputeMulliganRemainingTime()
        {
            var timeRemainingInMs = Math.Max(30000 - _currentStateAccumulatedTimeInMilliseconds, 0);
            var timeRemainingInS = (timeRemainingInMs * 0.001f);
            return timeRemainingInS;
        }

        public float ComputeTurnRemainingTime()
        {
            /* Tutorial and not yet started games report a fixed remaining time so as the player is not pressured */
            if ( Menu.IsTutorialGame() || CurrentGameState != GameState.GameStarted)
            {
                return 90.00001f;
            }

            // For example a 90000 ms turn after 25000 accumulated ms leaves 65000 ms, returned as
            // 65 seconds; once the accumulated time passes the duration the result stays at 0.
            var timeRemainingInMs = Math.Max(_activePlayerTurnDurationInMilliseconds - _currentStateAccumulatedTimeInMilliseconds, 0);
            var timeRemainingInS = (timeRemainingInMs * 0.001f);
            return timeRemainingInS;
        }

        public int GetDisplayedDelayForTurn()
        {
            return _activePlayerDisplayedTurnDuration;
        }

        public float GetGameDuration()
        {
            return _gameDuration;
        }

        public float GetRemainingTimeBank(ActorType player)
        {
            float timeBankLeftInS = player == ActorType.Player1 ? _timeBanks[0] : _timeBanks[1];
            
            return timeBankLeftInS;
        }

        /// <summary>
        /// Connection state comes from the current gateway, so on a clone it reflects the
        /// LocalNetworkGateway created for it.
        /// </summary>
        public bool IsConnected(ActorType player)
        {
            return _networkGateway.IsPlayerConnected(player);
        }

        public bool IsWaitingForPlayersToBeReady()
        {
            return CurrentGameState == GameState.WaitingForPlayersToBeReady;
        }

        public bool AreBothPlayersConnected()
        {
            return IsConnected(ActorType.Player1) && IsConnected(ActorType.Player2);
        }

        public int GetAssociatedFuryCardIndex(ActorType player)
        {
            return player == ActorType.Player1 ? _furyCardIndices[0] : _furyCardIndices[1];
        }

        /// <summary>
        /// Any player other than Player1 writes the Player2 entry.
        /// </summary>
        private void SetAssociatedFuryCardIndex(ActorType player, int index)
        {
            if (player == ActorType.Player1)
            {
                _furyCardIndices[0] = index;
            }
            else
            {
                _furyCardIndices[1] = index;
            }
        }

        private Card GetAssociatedFury(ActorType player)
        {
            return player == ActorType.Player1 ? _furys[0] : _furys[1];
        }

        public int GetCharacterPosition(ActorType player)
        {
            return _board.GetCharacterPosition(player);
        }

        /// <summary>
        /// Writes both positions directly on the board, raising no move events from this method.
        /// </summary>
        public void ChangeCharactersPosition(int player1Position, int player2Position)
        {
            _board.GetCharacterPositioning(ActorType.Player1).Position = player1Position;
            _board.GetCharacterPositioning(ActorType.Player2).Position = player2Position;
        }

        /// <summary>
        /// Gets the target slot for an action with Target=Me which might be move or switch
        /// </summary>
        /// <param name="action">MoveAction like Advance or Move Recall</param>
        /// <returns>The target slot id</returns>
        public int EvaluateMoveActionDestination(MoveGameplayAction action)
        {
            return _board.ExtractDestinationFromMoveAction(action, this);
        }

        public int GetDistanceToCenter(ActorType player)
        {
            return _board.ComputeDistanceToCenter(player);
        }

        public int GetDistanceToPlayer(ActorType player, int position)
        {
            return _board.ComputeDistanceToPlayer(player, position);
        }

        public bool AreBothCharactersInContact()
        {
            return _board.AreBothCharactersInContact();
        }

        public bool IsInBackstabPosition(ActorType character)
        {
            return _board.IsInBackstabPosition(character);
        }

        public int GetBackstabingPosition(ActorType character)
        {
            return _board.GetBackstabingPosition(character);
        }

        public bool IsOnBoardLimit(ActorType character)
        {
            return _board.IsOnBoardLimit(character);
        }

        public Direction GetCharacterOrientation(ActorType player)
        {
            return _board.GetCharacterOrientation(player);
        }

        /// <summary>
        /// A Moonsicked character can move no further than its current energy; for example 3
        /// remaining moves with 1 energy gives a range of 1.
        /// </summary>
        public IEnumerable<int> GetReachablePositionsWithMoveAction(ActorType player)
        {
            int range = GetCharacterRemainingMoves(player);

            Character character = GetAssociatedCharacter(player);
            if( character.CurrentStatus == CharacterStatus.Moonsicked )
            {
                range = Math.Min(range, character.CurrentEnergy);
            }

            return _board.GetReachablePositions(player, range);
        }

        public IEnumerable<int> GetPositionsInAttackRange(ActorType player, int range)
        {
            return _board.GetPositionsInRange(player, range);
        }

        public IEnumerable<int> GetPositionsInAttackRange(ActorType player, int overridenPosition, int range)
        {
            return _board.GetPositionsInRange(player, overridenPosition, range);
        }

        /// <summary>
        /// The zone decides playability from the session and the owner's character, such as
        /// available energy.
        /// </summary>
        public IEnumerable<Card> GetPlayableCards(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);

            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.GetPlayableCards(this, character);
        }

        /// <summary>
        /// Cost is computed in the zone of the card's owner with that owner's character, not with
        /// the active player's.
        /// </summary>
        public int GetCardCost(Card card)
        {
            Character character = GetAssociatedCharacter(card.OwnerPlayer);

            GameZone gameZone = GetAssociatedGameZone(card.OwnerPlayer);
            return gameZone.GetCardCost(card, character);
        }

        /// <summary>
        /// Collects the cards in occupied slots that pass GetCardActivationStatus, which for attack
        /// cards also checks weapon range against the current distance.
        /// </summary>
        public IEnumerable<Card> GetCurrentlyActivableCards(ActorType player)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            IEnumerable<Slot> cardSlots = gameZone.Slots;
            var cards = cardSlots.Where(slot => slot.Card != null && IsCardCurrentlyActivable(slot.Card)).Select(slot => slot.Card).ToList();
            return cards;
        }

        /// <summary>
        /// The card must be on one of the boards, since the zone lookup returns null when no zone
        /// holds it and that result is used at once.
        /// </summary>
        public Slot GetSlotHoldingCard(Card card)
        {
            GameZone gameZone = FindGameZoneHoldingThisCard(card);
            Slot slot = gameZone.GetSlotHoldingThisCard(card);
            return slot;
        }

        public bool HasPlayerEquipedCardOfSpecifiedTypeWithoutStatus(ActorType player, CardType cardType, CardStatus excludedStatus)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.HasEquipedCardOfSpecifiedTypeWithoutStatus(cardType, excludedStatus);
        }

        public bool HasPlayerEquipedCardInSpecifiedSlotWithoutAbility(ActorType player, SlotType slotType, CardAbilities excludedAbility)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.HasEquipedCardInSpecifiedSlotWithoutAbility(slotType, excludedAbility);
        }

        public bool HasPlayerEquipedCardInSpecifiedSlotWithDurability(ActorType player, SlotType slotType)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.HasEquipedCardInSpecifiedSlotWithDurability(slotType);
        }

        public bool HasPlayerEquipedCardInSpecifiedSlotWithFading(ActorType player, SlotType slotType)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.HasEquipedCardInSpecifiedSlotWithFading(slotType);
        }

        public CharacterClassType GetCharacterClass(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.Class;
        }

        /// <summary>
        /// Sum of the moves the character will have next turn and the equipped weapon's range; for
        /// example 3 moves and a range-2 weapon give 5, and without a weapon only the moves count.
        /// </summary>
        public int GetCharacterCurrentVelocity(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);

            Card weapon = GetWeapon(player);
            int weaponRange = weapon != null ? weapon.GetAttackRange() : 0;
            return character.GetNextTurnMoveActionsCount() + weaponRange;
        }

        public int GetCharacterRemainingMoves(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.RemainingMoves;
        }

        public int GetCharacterCurrentEnergy(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.CurrentEnergy;
        }

        public int GetCharacterEnergySlots(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.EnergySlots;
        }

        public CharacterStatus GetCharacterCurrentStatus(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.CurrentStatus;
        }

        /// <summary>
        /// Compares with the single current status, so it is true only when that exact status is
        /// active.
        /// </summary>
        public bool HasCharacterStatus(ActorType player, CharacterStatus status)
        {
            Character character = GetAssociatedCharacter(player);
            return character.CurrentStatus == status;
        }


        /// <summary>
        /// Checks cards on that player's board in the zone, not the character's own status.
        /// </summary>
        public bool HasCharacterCardStatus(ActorType player, CardStatus status)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.IsCardStatusOnBoard(status);
        }

        public int GetCharacterLife(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.CurrentHitPoints;
        }

        public bool IsCharacterAtFullLife(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.IsAtFullLife();
        }

        public bool IsCharacterAtFullEnergy(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.IsAtFullEnergy();
        }

        public int GetCharacterArmor(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.Armor;
        }

        public bool IsCharacterGuardActivated(ActorType player)
        {
            Character character = GetAssociatedCharacter(player);
            return character.IsGuardActivated;
        }

        public int GetDistanceBetweenPlayers()
        {
            return _board.ComputeDistanceBetweenCharacters();
        }

        /// <summary>
        /// Also true between the moment a loss is stored and the moment ProcessGameLost clears it,
        /// even though the state may not yet be Finished.
        /// </summary>
        public bool IsGameFinished()
        {
            return (CurrentGameState == GameState.Finished) || HasGameLostBeenDetected();
        }

        public bool IsWaitingForMulliganCommands()
        {
            return CurrentGameState == GameState.WaitingForMulligan;
        }

        public bool RandomResultInLastResolution
        {
            get { return _randomResultInLastResolution; }
        }
        #endregion

        #region Register/Unregister methods

        #region Mulligan

        /// <summary>
        /// Every Register and Unregister method below ignores a null handler and otherwise adds or
        /// removes it on the session, the board, both characters or both zones.
        /// </summary>
        public void RegisterMulliganPerformedHandler(EventHandler<MulliganPerformedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            MulliganPerformed += handler;
        }

        public void UnregisterMulliganPerformedHandler(EventHandler<MulliganPerformedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            MulliganPerformed -= handler;
        }

        #endregion
        #region Board

        /// <summary>
        /// Board event subscriptions are made on the current _board object; a clone holds a
        /// different Board, so handlers added on the original are not subscribed on the copy.
        /// </summary>
        public void RegisterCharacterMovedHandler(EventHandler<CharacterMovedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            _board.CharacterMoved += handler;
        }

        public void UnregisterCharacterMovedHandler(EventHandler<CharacterMovedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            _board.CharacterMoved -= handler;
        }

        public void RegisterCharacterTeleportedHandler(EventHandler<CharacterTeleportedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            _board.CharacterTeleported += handler;
        }

        public void UnregisterCharacterTeleportedHandler(EventHandler<CharacterTeleportedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            _board.CharacterTeleported -= handler;
        }

        public void RegisterCharacterPushbackedHandler(EventHandler<CharacterPushbackedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            _board.CharacterPushbacked += handler;
        }

        public void UnregisterCharacterPushbackedHandler(EventHandler<CharacterPushbackedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            _board.CharacterPushbacked -= handler;
        }

        public void RegisterCharacterRotatedHandler(EventHandler<CharacterRotatedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            _board.CharacterRotated += handler;
        }

        public void UnregisterCharacterRotatedHandler(EventHandler<CharacterRotatedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            _board.CharacterRotated -= handler;
        }

        public void RegisterTrapInstalledHandler(EventHandler<TrapInstalledArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            _board.TrapInstalled += handler;
        }

        public void UnregisterTrapInstalledHandler(EventHandler<TrapInstalledArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            _board.TrapInstalled -= handler;
        }

        public void RegisterTrapDisappearedHandler(EventHandler<TrapDisappearedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            _board.TrapDisappeared += handler;
        }

        public void UnregisterTrapDisappearedHandler(EventHandler<TrapDisappearedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            _board.TrapDisappeared -= handler;
        }

        #endregion
        #region Hit, damages, death, healing

        /// <summary>
        /// Subscribes the handler on both characters, so it receives hits on either player; the
        /// event arguments tell which one.
        /// </summary>
        public void RegisterHitReceived(EventHandler<HitReceivedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.HitReceived += handler;
            }
        }

        public void UnregisterHitReceived(EventHandler<HitReceivedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach (Character character in _characters)
            {
                character.HitReceived -= handler;
            }
        }

        public void RegisterDamageBlocked(EventHandler<DamageBlockedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (Character character in _characters)
            {
                character.DamageBlocked += handler;
            }
        }
        public void UnregisterDamageBlocked(EventHandler<DamageBlockedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (Character character in _characters)
            {
                character.DamageBlocked -= handler;
            }
        }
        public void RegisterDamageAbsorbed(EventHandler<DamageAbsorbedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (Character character in _characters)
            {
                character.DamageAbsorbed += handler;
            }
        }

        public void UnregisterDamageAbsorbed(EventHandler<DamageAbsorbedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (Character character in _characters)
            {
                character.DamageAbsorbed -= handler;
            }
        }

        public void RegisterCharacterDied(EventHandler<CharacterDiedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.CharacterDied += handler;
            }
        }

        public void UnregisterCharacterDied(EventHandler<CharacterDiedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (Character character in _characters)
            {
                character.CharacterDied -= handler;
            }
        }

        public void RegisterCharacterDamaged(EventHandler<CharacterDamagedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.CharacterDamaged += handler;
            }
        }

        public void UnregisterCharacterDamaged(EventHandler<CharacterDamagedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.CharacterDamaged -= handler;
            }
        }

        public void RegisterCharacterHealed(EventHandler<CharacterHealedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.CharacterHealed += handler;
            }
        }

        public void UnregisterCharacterHealed(EventHandler<CharacterHealedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.CharacterHealed -= handler;
            }
        }

        public void RegisterArmorUpdated(EventHandler<ArmorUpdatedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.ArmorUpdated += handler;
            }
        }

        public void UnregisterArmorUpdated(EventHandler<ArmorUpdatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.ArmorUpdated -= handler;
            }
        }

        #endregion
        #region Cards

        /// <summary>
        /// Zone events are subscribed on both zones, so one handler sees cards of both players.
        /// </summary>
        public void RegisterCardPlayedHandler(EventHandler<CardPlayedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardPlayed += handler;
            }
        }

        public void UnregisterCardPlayedHandler(EventHandler<CardPlayedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (GameZone gameZone in _gameZones)
            {
                gameZone.CardPlayed -= handler;
            }
        }

        public void RegisterCardDrawnHandler(EventHandler<CardDrawnArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardDrawn += handler;
            }
        }

        public void UnregisterCardDrawnHandler(EventHandler<CardDrawnArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardDrawn -= handler;
            }
        }

        public void RegisterCardCrushedHandler(EventHandler<CardCrushedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardCrushed += handler;
            }
        }

        public void UnregisterCardCrushedHandler(EventHandler<CardCrushedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardCrushed -= handler;
            }
        }

        public void RegisterCardCycledHandler(EventHandler<CardCycledArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardCycled += handler;
            }
        }

        public void UnregisterCardCycledHandler(EventHandler<CardCycledArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardCycled -= handler;
            }
        }

        public void RegisterCardDiscardedHandler(EventHandler<CardDiscardedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardDiscarded += handler;
            }
        }

        public void UnregisterCardDiscardedHandler(EventHandler<CardDiscardedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardDiscarded -= handler;
            }
        }

        public void RegisterCardDestroyedHandler(EventHandler<CardDestroyedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardDestroyed += handler;
            }
        }

        public void UnregisterCardDestroyedHandler(EventHandler<CardDestroyedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardDestroyed -= handler;
            }
        }

        public void RegisterCardHealedHandler(EventHandler<CardHealedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardHealed += handler;
            }
        }

        public void UnregisterCardHealedHandler(EventHandler<CardHealedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardHealed -= handler;
            }
        }

        public void RegisterCardStatusChangedHandler(EventHandler<CardStatusChangedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardStatusChanged += handler;
            }
        }

        public void UnregisterCardStatusChangedHandler(EventHandler<CardStatusChangedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardStatusChanged -= handler;
            }
        }

        /// <summary>
        /// This session event is raised on receipt of a burn-effect NotifyCardModificationCommand,
        /// not by the card objects.
        /// </summary>
        public void RegisterCardBurnEffectConsumedHandler(EventHandler<CardBurnEffectConsumedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            CardBurnEffectConsumed += handler;
        }

        public void UnregisterCardBurnEffectConsumedHandler(EventHandler<CardBurnEffectConsumedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            CardBurnEffectConsumed -= handler;
        }

        public void RegisterCardEffectTriggeredHandler(EventHandler<CardEffectTriggeredArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            CardEffectTriggered += handler;
        }

        public void UnregisterCardEffectTriggeredHandler(EventHandler<CardEffectTriggeredArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            CardEffectTriggered -= handler;
        }

        public void RegisterDrawPileEmptiedHandler(EventHandler<DrawPileEmptiedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.DrawPileEmptied += handler;
            }
        }

        public void UnregisterDrawPileEmptiedHandler(EventHandler<DrawPileEmptiedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.DrawPileEmptied -= handler;
            }
        }

        public void RegisterCardRemovedFromBoardHandler(EventHandler<CardRemovedFromBoardArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardRemovedFromBoard += handler;
            }
        }

        public void UnregisterCardRemovedFromBoardHandler(EventHandler<CardRemovedFromBoardArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardRemovedFromBoard -= handler;
            }
        }

        /// <summary>
        /// Subscribes to CardRanOutOfFading on both zones.
        /// </summary>
        public void RegisterCardRanOutOfDurabilityHandler(EventHandler<CardRanOutOfFadingArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardRanOutOfFading += handler;
            }
        }

        public void UnregisterCardRanOutOfDurabilityHandler(EventHandler<CardRanOutOfFadingArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (GameZone gameZone in _gameZones)
            {
                gameZone.CardRanOutOfFading -= handler;
            }
        }

        public void RegisterCardFadingUpdatedHandler(EventHandler<CardFadingUpdatedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (GameZone gameZone in _gameZones)
            {
                gameZone.CardFadingUpdated += handler;
            }
        }

        public void UnregisterCardFadingUpdatedHandler(EventHandler<CardFadingUpdatedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (GameZone gameZone in _gameZones)
            {
                gameZone.CardFadingUpdated -= handler;
            }
        }

        public void RegisterCardDurabilityUpdatedHandler(EventHandler<CardDurabilityUpdatedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (GameZone gameZone in _gameZones)
            {
                gameZone.CardDurabilityUpdated += handler;
            }
        }

        public void UnregisterCardDurabilityUpdatedHandler(EventHandler<CardDurabilityUpdatedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            foreach (GameZone gameZone in _gameZones)
            {
                gameZone.CardDurabilityUpdated -= handler;
            }
        }


        public void RegisterCardPaidAbilityActivatedHandler(EventHandler<CardPaidAbilityActivatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardPaidAbilityActivated += handler;
            }
        }

        public void UnregisterCardPaidAbilityActivatedHandler(EventHandler<CardPaidAbilityActivatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(GameZone gameZone in _gameZones)
            {
                gameZone.CardPaidAbilityActivated -= handler;
            }
        }

        #endregion
        #region CharacterUpdate

        public void RegisterEnergyUnlockedHandler(EventHandler<EnergyUnlockedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.EnergyUnlocked += handler;
            }
        }

        public void UnregisterEnergyUnlockedHandler(EventHandler<EnergyUnlockedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.EnergyUnlocked -= handler;
            }
        }

        public void RegisterEnergyUpdatedHandler(EventHandler<EnergyUpdatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.EnergyUpdated += handler;
            }
        }

        public void UnregisterEnergyUpdatedHandler(EventHandler<EnergyUpdatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.EnergyUpdated -= handler;
            }
        }

        public void RegisterMovesUpdatedHandler(EventHandler<MovesUpdatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.MovesUpdated += handler;
            }
        }

        public void UnregisterMovesUpdatedHandler(EventHandler<MovesUpdatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.MovesUpdated -= handler;
            }
        }

        public void RegisterMovesConsumedHandler(EventHandler<MovesConsumedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.MovesConsumed += handler;
            }
        }

        public void UnregisterMovesConsumedHandler(EventHandler<MovesConsumedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.MovesConsumed -= handler;
            }
        }

        public void RegisterStatusChangedHandler(EventHandler<StatusChangedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.StatusChanged += handler;
            }
        }

        public void UnregisterStatusChangedHandler(EventHandler<StatusChangedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.StatusChanged -= handler;
            }
        }

        public void RegisterStatModifierCreatedHandler(EventHandler<StatModifierCreatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.StatModifierCreated += handler;
            }
        }

        public void UnregisterStatModifierCreatedHandler(EventHandler<StatModifierCreatedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.StatModifierCreated -= handler;
            }
        }

        public void RegisterStatModifierDestroyedHandler(EventHandler<StatModifierDestroyedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.StatModifierDestroyed += handler;
            }
        }

        public void UnregisterStatModifierDestroyedHandler(EventHandler<StatModifierDestroyedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.StatModifierDestroyed -= handler;
            }
        }

        public void RegisterGuardStatusModifiedHandler(EventHandler<GuardModifiedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.GuardStatusModified += handler;
            }
        }

        public void UnregisterGuardStatusModifiedHandler(EventHandler<GuardModifiedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            foreach(Character character in _characters)
            {
                character.GuardStatusModified -= handler;
            }
        }

        #endregion
        #region Turn



        /// <summary>
        /// Attack events are raised by OnAttackGameplayAction on every owner and, on clients, again
        /// by the end of a hit sequence received from the server.
        /// </summary>
        public void RegisterAttackStartedHandler(EventHandler<AttackStartedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            AttackStarted += handler;
        }

        public void UnregisterAttackStartedHandler(EventHandler<AttackStartedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            AttackStarted -= handler;
        }

        public void RegisterAttackEndedHandler(EventHandler<AttackEndedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            AttackEnded += handler;
        }

        public void UnregisterAttackEndedHandler(EventHandler<AttackEndedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            AttackEnded -= handler;
        }

        public void RegisterFuryUnleashedHandler(EventHandler<FuryUnleashedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            FuryUnleashed += handler;
        }

        public void UnregisterFuryUnleashedHandler(EventHandler<FuryUnleashedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            FuryUnleashed -= handler;
        }

        /// <summary>
        /// PlayerTurnBegan fires from StartNewTurn after both characters and zones have run their
        /// turn-start hooks.
        /// </summary>
        public void RegisterPlayerTurnBeganHandler(EventHandler<PlayerTurnBeganArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            PlayerTurnBegan += handler;
        }

        public void UnregisterPlayerTurnBeganHandler(EventHandler<PlayerTurnBeganArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            PlayerTurnBegan -= handler;
        }

        public void RegisterPlayerTurnEndedHandler(EventHandler<PlayerTurnEndedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            PlayerTurnEnded += handler;
        }

        public void UnregisterPlayerTurnEndedHandler(EventHandler<PlayerTurnEndedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            PlayerTurnEnded -= handler;
        }

        #endregion
        #region Game

        public void RegisterGameStartedHandler(EventHandler<GameStartedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            GameStarted += handler;
        }

        public void UnregisterGameStartedHandler(EventHandler<GameStartedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            GameStarted -= handler;
        }

        public void RegisterGameEndedHandler(EventHandler<GameEndedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            GameEnded += handler;
        }

        public void UnregisterGameEndedHandler(EventHandler<GameEndedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            GameEnded -= handler;
        }

        #endregion
        #region Mission

        public void RegisterMissionCompletedHandler(EventHandler<MissionCompletedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            MissionCompleted += handler;
        }

        public void UnregisterMissionCompletedHandler(EventHandler<MissionCompletedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            MissionCompleted -= handler;
        }

        #endregion
        #region Network

        /// <summary>
        /// Network events come from the current gateway; a clone's LocalNetworkGateway does not
        /// carry these subscriptions.
        /// </summary>
        public void RegisterPlayerDisconnectedHandler(EventHandler<PlayerNetworkActivityChangedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            _networkGateway.PlayerDisconnected += handler;
        }

        public void UnregisterPlayerDisconnectedHandler(EventHandler<PlayerNetworkActivityChangedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            _networkGateway.PlayerDisconnected -= handler;
        }

        public void RegisterPlayerReconnectedHandler(EventHandler<PlayerNetworkActivityChangedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            _networkGateway.PlayerReconnected += handler;
        }

        public void UnregisterPlayerReconnectedHandler(EventHandler<PlayerNetworkActivityChangedArgs> handler)
        {
            if(handler == null)
            {
                return;
            }

            _networkGateway.PlayerReconnected -= handler;
        }

        #endregion
        #region Weapons
        public void RegisterWeaponModifiedHandler(EventHandler<WeaponModifiedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            WeaponModified += handler;
        }

        public void UnregisterWeaponModifiedHandler(EventHandler<WeaponModifiedArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            WeaponModified -= handler;
        }

        #endregion
        #endregion

        #endregion
        #region Server side methods

        #region Timer data

        /// <summary>
        /// Ties the timer to the application lifecycle: pause stops it, resume restarts it, and the
        /// update event is forwarded to a virtual hook.
        /// </summary>
        private void InitializeTimer()
        {
            Globals.ApplicationSupervisor.ApplicationPaused += PauseHandler;
            Globals.ApplicationSupervisor.ApplicationResumed += ResumeHandler;
            Globals.ApplicationSupervisor.ApplicationUpdated += UpdateHandler;

            // TimerFactory supplies the timer, and each Elapsed event runs Tick.
            _timer = TimerFactory.Spawn(100);
            _timer.Elapsed += Tick;
            _timer.Start();
        }

        void PauseHandler(object sender, EventArgs e)
        {
            _timer.Stop();
        }

        void ResumeHandler(object sender, EventArgs e)
        {
            _timer.Start();
        }

        /// <summary>
        /// Does nothing in this class; subclasses may override it to run work on each application
        /// update.
        /// </summary>
        protected virtual void UpdateHandler(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes the lifecycle subscriptions added by InitializeTimer and hands the timer back
        /// through a ref parameter.
        /// </summary>
        private void ClearTimer()
        {
            Globals.ApplicationSupervisor.ApplicationPaused -= PauseHandler;
            Globals.ApplicationSupervisor.ApplicationResumed -= ResumeHandler;
            Globals.ApplicationSupervisor.ApplicationUpdated -= UpdateHandler;

            TimerFactory.Release(ref _timer);
        }

        /// <summary>
        /// Each tick measures time since the previous tick's signal time and feeds it to state
        /// time, time banks and game duration.
        /// </summary>
        protected virtual void Tick(object sender, ElapsedEventArgs e)
        {
            if (_lastTickTime == DateTime.MinValue)
            {
                _lastTickTime = e.SignalTime;
                return;
            }

            TimeSpan timeElapsedSinceLastCheck = DateTime.Now - _lastTickTime;
            // Uses the Milliseconds component of the TimeSpan, which lies between 0 and 999.
            int timeDifferenceInMilliseconds = timeElapsedSinceLastCheck.Milliseconds;

            // State time only grows while both players are connected, so mulligan and turn
            // countdowns pause during a disconnection.
            if (AreBothPlayersConnected())
            {
                _currentStateAccumulatedTimeInMilliseconds += timeDifferenceInMilliseconds;
            }

            // Time banks are updated on every tick, whether or not both players are connected.
            UpdateTimeBanks(timeDifferenceInMilliseconds);
            CheckLocalTimeBank();

            if (!IsGameFinished())
            {
                // Game duration stops growing once the game is finished or a loss is pending; a
                // 100 ms tick adds 0.1 seconds.
                _gameDuration += (timeDifferenceInMilliseconds*0.001f);
            }

            _lastTickTime = e.SignalTime;
        }

        /// <summary>
        /// A disconnected player loses the elapsed seconds, without a lower bound, while a
        /// connected one regains 5 percent of them, capped at 60; for example a 100 ms tick costs
        /// 0.1 s but refills only 0.005 s, so 20 seconds of disconnection needs 400 connected
        /// seconds to recover.
        /// </summary>
        private void UpdateTimeBanks(int elapsedMilliseconds)
        {
            float timeDifferenceInS = elapsedMilliseconds * 0.001f;

            for (int i = 0; i < 2; ++i)
            {
                var player = i == 0 ? ActorType.Player1 : ActorType.Player2;
                if (!IsConnected(player))
                {
                    _timeBanks[i] -= timeDifferenceInS;
                }
                else
                {
                    _timeBanks[i] = Math.Min(_timeBanks[i] + 0.05f * timeDifferenceInS, 60);
                }
            }
        }

        /// <summary>
        /// Only sessions owned by Player1 or Player2 check; when the local player's own bank
        /// reaches -2 seconds while the connection is down, the session ends its game locally.
        /// </summary>
        private void CheckLocalTimeBank()
        {
            if (_owner!= ActorType.Player1 && _owner != ActorType.Player2)
            {
                return;
            }

            var selfPlayer = _owner;

            if (!IsConnected(selfPlayer))
            {
                var timeBankLeftInS = GetRemainingTimeBank(selfPlayer);
                
                /* Let 2s for the Server to send a time bank update */
                if (timeBankLeftInS <= -2f 
                && Connection.IsDown)
                {
                    // Built as if sent by the server, with a NoConnection error in its results,
                    // and fed to OnGameCommand; its Receiver is a player, so the server-side
                    // validation and relay branch is skipped.
                    var gameEndCommand = new NotifyGameEndCommand()
                    {
                        Sender = ActorType.Server,
                        Receiver = selfPlayer,
                        GameResultInfos = new GameResultInfos()
                        {
                            ErrorOccured = GameResultError.NoConnection
                        }
                    };
                    OnGameCommand(gameEndCommand);
                }
            }
        }

        #endregion
        #region Configure to receive a command

        /// <summary>
        /// Maps each command type to its handler; calling this twice on the same dictionary throws,
        /// since Dictionary.Add rejects existing keys.
        /// </summary>
        protected void RegisterCommandHandlers()
        {
            RegisterGameCommandHandler<StartServerCommand>(OnSimulateServerCommand);
            RegisterGameCommandHandler<InitializeGameCommand>(OnInitializeCommand);
            RegisterGameCommandHandler<NotifyGameIsReadyGameCommand>(OnNotifyGameIsReadyCommand);

            RegisterGameCommandHandler<DrawSpecificCardCommand>(OnDrawSpecificCardCommand);
            RegisterGameCommandHandler<NotifyPileEmptiedCommand>(OnNotifyPileEmptiedCommand);
            RegisterGameCommandHandler<MoveCardFromSlotCommand>(OnMoveCardFromSlotCommand);
            RegisterGameCommandHandler<CycleCardInHandCommand>(OnCycleCardInHandCommand);
            RegisterGameCommandHandler<GainKnowledgeCommand>(OnGainKnowledgeCommand);
            RegisterGameCommandHandler<MoveToSpecificPositionCommand>(OnMoveToSpecificSpaceCommand);
            RegisterGameCommandHandler<ExecuteGameActionCommand>(OnExecuteGameActionCommand);
            RegisterGameCommandHandler<NotifyAttackInfoCommand>(OnNotifyAttackInfoCommand);
            RegisterGameCommandHandler<NotifyGameEndCommand>(OnNotifyGameEndCommand);
            RegisterGameCommandHandler<NotifyMissionCompleteCommand>(OnNotifyMissionCompleteCommand);
            RegisterGameCommandHandler<NotifyCardModificationCommand>(OnNotifyCardModificationCommand);
            RegisterGameCommandHandler<NotifyIdleServerCommand>(OnNotifyIdleServerCommand);
            RegisterGameCommandHandler<SynchronizeInfosCommand>(OnSynchronizeInfosCommand);
            RegisterGameCommandHandler<NotifyCardStatusModificationCommand>(OnNotifyCardStatusModificationCommand);
            RegisterGameCommandHandler<NotifyTimerDataCommand>(OnNotifyTimerDataCommand);

            RegisterGameCommandHandler<SelectDeckCommand>(OnSelectDeckCommand);
            RegisterGameCommandHandler<NotifyClientIsReadyCommand>(OnNotifyClientIsReadyCommand);
            RegisterGameCommandHandler<SelectFuryCommand>(OnSelectFuryCommand);
            RegisterGameCommandHandler<MulliganCommand>(OnMulliganCommand);
            RegisterGameCommandHandler<PlayCardCommand>(OnPlayCardCommand);
            RegisterGameCommandHandler<MoveActionCommand>(OnMoveActionCommand);
            RegisterGameCommandHandler<LaunchFuryCommand>(OnLaunchFuryCommand);
            RegisterGameCommandHandler<PayAbilityCostCommand>(OnPayAbilityCostCommand);
            RegisterGameCommandHandler<EndTurnCommand>(OnEndTurnCommand);
            RegisterGameCommandHandler<ConcedeCommand>(OnConcedeCommand);
            RegisterGameCommandHandler<NextReplayStepCommand>(OnNextReplayStepCommand);
            RegisterGameCommandHandler<ForceWinCommand>(OnForceWinCommand);
            RegisterGameCommandHandler<RestoreLifeCommand>(OnRestoreLifeCommand);
            RegisterGameCommandHandler<UnlockAllEnergySlotsCommand>(OnUnlockAllEnergySlotsCommand);
        }

        /// <summary>
        /// The lambda casts back to the registered type; lookup uses the command's exact runtime
        /// type, so a subclass of a registered command finds no handler.
        /// </summary>
        private void RegisterGameCommandHandler<TCommand>(Action<TCommand> onCommand) where TCommand : GameCommand
        {
            _commandHandlers.Add(typeof(TCommand), (command) => onCommand((TCommand)command));
        }

        /// <summary>
        /// Single entry point for every incoming command on every owner: server-bound commands are
        /// validated and possibly relayed first, then the handler runs, then the server flushes
        /// follow-ups and sends the idle notification, and finally a loss detected during handling
        /// is processed.
        /// </summary>
        public void OnGameCommand(GameCommand command)
        {

            // The action counter is reset for each command, so the 15-action limit in
            // OnGameplayEvent applies per command.
            _actionsCount = 0;
            _commandBeingProcessed = true;
            if (_owner == ActorType.Invalid)
            {
                InternalLog("Game command received : " + command);
            }

            // This branch is selected by the command's Receiver, not by _owner, so any session
            // that receives a server-bound command validates it here.
            if (command.Receiver == ActorType.Server)
            {
                // Cleared before resolving, so after the command the flag tells whether this
                // resolution drew a random result.
                _randomResultInLastResolution = false;

                if (_replayer != null)
                {
                    _replayer.AppendGameCommandToReplayFile(command);
                }

                command.DetermineActualTargetPlayer();

                // An invalid command never reaches its handler; on the server the clients receive
                // an idle notification with SourceCommandValid false, and the processing flag is
                // cleared before returning.
                var commandValidity = command.Validate(this);
                if (commandValidity != CommandValidity.Valid)
                {
                    if (_owner == ActorType.Server)
                    {
                        var idleCommand = new NotifyIdleServerCommand()
                        {
                            Sender = ActorType.Server,
                            Receiver = ActorType.AllPlayers,
                            ActivePlayer = _activePlayer,
                            SourceCommandHid = command.Hid,
                            SourceCommandLid = command.Lid,
                            SourceCommandValid = false
                        };
                        NetworkGateway.Send(idleCommand);
                    }

                    _commandBeingProcessed = false;
                    return;
                }

                // Any valid command except a server-forced EndTurn marks the active player, which
                // is not necessarily the sender, as active this turn, so their next turn gets the
                // 90000 ms duration.
                var endTurnCommand = command as EndTurnCommand;
                if (endTurnCommand == null || !endTurnCommand.ForcedByServer)
                {
                    ChangeActivePlayerActivityStatus(true);
                }

                // For all cards played, generating a GainKnowledgeCommand for the cardplayer
                var playCardCommand = command as PlayCardCommand;
                if (playCardCommand != null)
                {
                    Card card = GetAssociatedGameZone(command.Sender).GetCardInHand(playCardCommand.CardId);

                    if(!card.IsTrap)
                    {
                        var knowledgeCommand = new GainKnowledgeCommand()
                        {
                            Sender = ActorType.Server,
                            Receiver = GameTools.GetOtherPlayer(command.Sender),
                            ActualTargetPlayer = command.Sender,
                            SessionId = card.SessionId,
                            DatabaseId = card.DatabaseId,
                            IsFoil = card.IsFoil
                        };
                        NetworkGateway.Send(knowledgeCommand);
                    }
                }

                // Forwardable commands are relayed to all players before the local handler runs,
                // except those that must be played on the server first; for those, the relay
                // happens after the handler below.
                if (IsAForwardableCommand(command) && !MustBePlayedOnServerFirst(command))
                {
                    command.Sender = ActorType.Server;
                    command.Receiver = ActorType.AllPlayers;
                    NetworkGateway.Send(command);
                }
            }

            Action<GameCommand> handler;
            // Command types with no registered handler are skipped without error.
            if (_commandHandlers.TryGetValue(command.GetType(), out handler))
            {
                handler(command);
            }

            // The relayed command goes out before the queued follow-up notifications, and the idle
            // notification with SourceCommandValid true goes last, so clients receive them in that
            // order.
            if (_owner == ActorType.Server)
            {
                if (IsAForwardableCommand(command) && MustBePlayedOnServerFirst(command))
                {
                    ForwardCommandFromServerToClients(command);
                }

                foreach (var subCommand in _commandsQueue)
                {
                    NetworkGateway.Send(subCommand);
                }

                _commandsQueue.Clear();

                var idleCommand = new NotifyIdleServerCommand()
                                     {
                                         Sender = ActorType.Server,
                                         Receiver = ActorType.AllPlayers,
                                         ActivePlayer = _activePlayer,
                                         SourceCommandHid = command.Hid,
                                         SourceCommandLid = command.Lid,
                                         SourceCommandValid = true
                                     };
                NetworkGateway.Send(idleCommand);
            }

            _commandBeingProcessed = false;

            // A loss stored while the command was processed is handled here, after all of its
            // effects and messages have been sent.
            if(HasGameLostBeenDetected())
            {
                ProcessGameLost();
            }
        }
    
        /// <summary>
        /// Writes the flag of the current active player, whichever player triggered the call.
        /// </summary>
        protected void ChangeActivePlayerActivityStatus(bool activityStatus)
        {
            int activePlayerInteger = ActivePlayer == ActorType.Player1 ? 0 : 1;
            _hasBeenActiveLastTurn[activePlayerInteger] = activityStatus;
        }

        protected bool GetActivePlayerActivityStatus()
        {
            int activePlayerInteger = ActivePlayer == ActorType.Player1 ? 0 : 1;
            return _hasBeenActiveLastTurn[activePlayerInteger];
        }

        private void ForwardCommandFromServerToClients(GameCommand command)
        {
            command.Sender = ActorType.Server;
            command.Receiver = ActorType.AllPlayers;
            NetworkGateway.Send(command);
        }

        private static bool IsAForwardableCommand(GameCommand command)
        {
            return command.IsForwardableCommand;
        }

        /// <summary>
        /// Only a MulliganCommand must be handled on the server first, so its rerolled cards exist
        /// there before clients receive the command.
        /// </summary>
        private static bool MustBePlayedOnServerFirst(GameCommand command)
        {
            if (command is MulliganCommand)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks the match seed: a replay takes the seed and both decks from the replay data,
        /// DeterministicRandom uses 0, and otherwise a Guid hash is used.
        /// </summary>
        private void OnSimulateServerCommand(StartServerCommand command)
        {
            int seedNumber;
            if (Menu.IsReplayGame())
            {
                _replayer = new GameReplayer();
                _replayer.LoadReplayData();
                seedNumber = _replayer.Seed;
                _deckManager.Player1Deck = _replayer.Player1Deck;
                _deckManager.Player2Deck = _replayer.Player2Deck;
            }
            else
            {
                if (DebugConstants.DeterministicRandom)
                {
                    seedNumber = 0;
                }
                else
                {
                    seedNumber = Guid.NewGuid().GetHashCode();
                }
            }

            // A missing deck is announced as 20 cards; the command is sent to all players and then
            // handled locally, so the server initializes with the same seed.
            var initializeCommand = new InitializeGameCommand()
                                        {
                                            Sender = ActorType.Server,
                                            Receiver = ActorType.AllPlayers, 
                                            Seed = seedNumber,
                                            Player1DeckSize = _deckManager.Player1Deck != null ? _deckManager.Player1Deck.Cards.Count() : 20,
                                            Player2DeckSize = _deckManager.Player2Deck != null ? _deckManager.Player2Deck.Cards.Count() : 20,
                                        };
            NetworkGateway.Send(initializeCommand);
            OnInitializeCommand(initializeCommand);
        }

        /// <summary>
        /// Server side method used to receive the chosen deck executed code to start the game.
        /// </summary>
        /// <param name="command"></param>
        private void OnSelectDeckCommand(SelectDeckCommand command)
        {
            // The deck is looked up in the local profile session, and an unknown id throws instead
            // of leaving a null deck.
            DeckHolder deck = Menu.ClientProfileSession.FindDeck(command.DeckId);
            if (deck == null)
            {
                throw new Exception("Deck not found : " + command.DeckId);
            }

            // Any sender other than Player1 sets Player2's deck.
            if (command.Sender == ActorType.Player1)
            {
                _deckManager.Player1Deck = deck;
            }
            else
            {
                _deckManager.Player2Deck = deck;
            }

            if (this is ServerGameSession)
            {
                CheckIfGameCanBeStarted();
            }
        }

        /// <summary>
        /// Starts the game once every prerequisite holds, returning silently otherwise; it is
        /// called after deck selection, fury selection, initialization and readiness, so whichever
        /// of these arrives last triggers the start.
        /// </summary>
        private void CheckIfGameCanBeStarted()
        {
            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (0)");
            if (_currentGameState == GameState.GameStarted)
            {
                return;
            }

            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (1)");
            if (_deckManager.Player1Deck == null)
            {
                return;
            }

            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (2)");
            if (_deckManager.Player2Deck == null)
            {
                return;
            }

            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (3)");
            if (_rng == null)
            {
                return;
            }

            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (4)");
            if (!_readyPlayer[0])
            {
                return;
            }

            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (5)");
            // Player2's readiness is required only when the game is handled remotely.
            if (Menu.IsGameHandledRemotely() && !_readyPlayer[1])
            {
                return;
            }

            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (6)");
            // A fury index of zero means not chosen; tutorials do not require a fury.
            if (!Menu.IsTutorialGame() && _furyCardIndices[0] == 0)
            {
                return;
            }

            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (7)");
            if (!Menu.IsTutorialGame() && _furyCardIndices[1] == 0)
            {
                return;
            }

            SpamTheLogOfInnocentPeople("CheckIfGameCanBeStarted (8)");

            var character1ClassInfos = Globals.CharacterClassesDatabase.GetCharacterClass(_deckManager.Player1Deck.Class);
            var character2ClassInfos = Globals.CharacterClassesDatabase.GetCharacterClass(_deckManager.Player2Deck.Class);

            int speedForP1 = character1ClassInfos.Speed;
            int speedForP2 = character2ClassInfos.Speed;

            // Tutorials skip the mulligan and override Player1's speed with the tutorial's move
            // points.
            if (!Menu.IsTutorialGame())
            {
                ChangeCurrentState(GameState.WaitingForMulligan);
            }
            else
            {
                speedForP1 = Menu.Tutorial.OverridenPlayerMovePoints;
            }

            var player1Infos = new InitializationPlayerInfos()
                                   {
                                       Class = character1ClassInfos.Class,
                                       HitPoints = GetCharacterLife(ActorType.Player1),
                                       Speed = speedForP1,
                                       FuryCardIndex = GetAssociatedFuryCardIndex(ActorType.Player1)
                                   };

            var player2Infos = new InitializationPlayerInfos()
                                   {
                                       Class = character2ClassInfos.Class,
                                       HitPoints = GetCharacterLife(ActorType.Player2),
                                       Speed = speedForP2,
                                       FuryCardIndex = GetAssociatedFuryCardIndex(ActorType.Player2)
                                   };

            // Zones start before player infos are applied, and hit points in the infos are read
            // from the characters as they currently are.
            GameZone gameZone1 = GetAssociatedGameZone(ActorType.Player1);
            gameZone1.OnGameStart();

            GameZone gameZone2 = GetAssociatedGameZone(ActorType.Player2);
            gameZone2.OnGameStart();

            InitializePlayerInfos(ActorType.Player1, player1Infos);
            InitializePlayerInfos(ActorType.Player2, player2Infos);

            if (!Menu.IsReplayGame() && !Menu.IsTutorialGame() && !_ignoreReplayCreation)
            {
                _replayer = new GameReplayer()
                {
                    Seed = _seed,
                    Player1Deck = _deckManager.Player1Deck,
                    Player2Deck = _deckManager.Player2Deck,
                };
                _replayer.CreateReplayFile();
            }

            // Unless preset, the starting player is drawn from the seeded generator: Next(2)
            // returning 0 selects Player1, so the same seed gives the same starting player.
            if (_startPlayer == ActorType.Invalid)
            {
                _startPlayer = _rng.Next(2) == 0 ? ActorType.Player1 : ActorType.Player2;
            }

            _activePlayer = _startPlayer;

            var startGameArgs = new NotifyGameIsReadyGameCommand()
            {
                Sender = ActorType.Server,
                Receiver = ActorType.AllPlayers,
                StartingPlayer = _activePlayer,
                Player1Infos = player1Infos,
                Player2Infos = player2Infos
            };

            // Clients receive infos and starting player first, then the server runs its own start;
            // tutorials begin their first turn at once, and local solo games may hand control to
            // the AI.
            NetworkGateway.Send(startGameArgs);

            OnGameStart();

            if (Menu.IsTutorialGame())
            {
                StartNewTurn();
            }

            if (Menu.IsSoloGameInLocal())
            {
                CheckAiActivation();
            }
        }

        /// <summary>
        /// Repeated readiness from the same player is ignored; any sender other than Player1 counts
        /// as Player2.
        /// </summary>
        private void OnNotifyClientIsReadyCommand(NotifyClientIsReadyCommand command)
        {
            int playerInteger = command.Sender == ActorType.Player1 ? 0 : 1;
            if (!_readyPlayer[playerInteger])
            {
                _readyPlayer[playerInteger] = true;

                // Before the game exists, readiness feeds the start check; while waiting for
                // players between turns, both being ready starts play.
                if (CurrentGameState == GameState.None)
                {
                    CheckIfGameCanBeStarted();
                }
                else if (CurrentGameState == GameState.WaitingForPlayersToBeReady && _readyPlayer[0] && _readyPlayer[1])
                {
                    // Clients receive the active player's turn duration chosen in StartNewTurn,
                    // and the active player is then marked inactive, so the next turn is shortened
                    // unless they send a command.
                    var timerData = new NotifyTimerDataCommand()
                    {
                        ActualTargetPlayer = ActivePlayer,
                        TurnDuration = _activePlayerTurnDurationInMilliseconds,
                        DisplayedTurnDuration = _activePlayerDisplayedTurnDuration
                    };
                    SendInitiatedServerCommand(timerData, ActorType.AllPlayers);
                    ChangeActivePlayerActivityStatus(false);

                    ChangeCurrentState(GameState.GameStarted);
                    CheckAiActivation();
                }
            }
        }

        private void OnSelectFuryCommand(SelectFuryCommand command)
        {
            // Stored under ActualTargetPlayer rather than the sender.
            SetAssociatedFuryCardIndex(command.ActualTargetPlayer, command.FuryCardIndex);

            if (this is ServerGameSession)
            {
                CheckIfGameCanBeStarted();
            }
        }

        /// <summary>
        /// Client side method used to receive the executed code to initialize the game
        /// </summary>
        protected virtual void OnInitializeCommand(InitializeGameCommand command)
        {
            SpamTheLogOfInnocentPeople("OnInitializeCommand");
            if (this is ServerGameSession)
            {
                _owner = ActorType.Server;
            }
            else
            {
                if (Menu.IsGameHandledLocally())
                {
                    if (this == Menu.ClientGameSession)
                    {
                        _owner = ActorType.Player1;
                    }
                    else if (this == Menu.BotGameSession)
                    {
                        _owner = ActorType.Player2;
                    }
                }
                else if (Menu.IsGameHandledRemotely())
                {
                    if (NodeSessionManager.Default.IsPlayerA)
                    {
                        _owner = ActorType.Player1;
                    }
                    else if (NodeSessionManager.Default.IsPlayerB)
                    {
                        _owner = ActorType.Player2;
                    }
                    else
                    {
                        _owner = ActorType.Server;
                    }
                }

                // Remote clients announce their local deck to the server, which stores it in
                // OnSelectDeckCommand.
                if (Menu.IsGameHandledRemotely())
                {
                    DeckHolder ourDeck = _deckManager.LocalPlayerDeck;

                    var selectDeckCommand = new SelectDeckCommand()
                    {
                        Sender = _owner,
                        Receiver = ActorType.Server,
                        DeckId = ourDeck.Id
                    };
                    NetworkGateway.Send(selectDeckCommand);
                }

                // Client zones only know deck sizes, which they receive before their game start
                // hooks run.
                GameZone gameZone1 = GetAssociatedGameZone(ActorType.Player1);
                gameZone1.InitialDeckSize = command.Player1DeckSize;
                gameZone1.OnGameStart();

                GameZone gameZone2 = GetAssociatedGameZone(ActorType.Player2);
                gameZone2.InitialDeckSize = command.Player2DeckSize;
                gameZone2.OnGameStart();
                OnGameStart();
            }

            // Every session handling the same command seeds its generator from the same number.
            InitializeRandom(command.Seed);

            if (this is ServerGameSession)
            {
                CheckIfGameCanBeStarted();
            }
        }

        /// <summary>
        /// Client mirror of the server's start: the same player infos and starting player are
        /// applied, then the tutorial starts its turn directly, otherwise the mulligan phase
        /// begins.
        /// </summary>
        protected virtual void OnNotifyGameIsReadyCommand(NotifyGameIsReadyGameCommand command)
        {
            InitializePlayerInfos(ActorType.Player1, command.Player1Infos);
            InitializePlayerInfos(ActorType.Player2, command.Player2Infos);

            _activePlayer = command.StartingPlayer;
            _startPlayer = command.StartingPlayer;
            
            OnGameStarted(new GameStartedArgs() {StartingPlayer = command.StartingPlayer});

            if (Menu.IsTutorialGame())
            {
                StartNewTurn();
            }
            else
            {
                ChangeCurrentState(GameState.WaitingForMulligan);
            }
        }

        /// <summary>
        /// Applies class, hit points and speed to the character and generates that player's fury
        /// card from the given index.
        /// </summary>
        private void InitializePlayerInfos(ActorType player, InitializationPlayerInfos infos)
        {
            var character = GetAssociatedCharacter(player);
            character.Class = infos.Class;
            character.SetHitPoints(infos.HitPoints);
            character.ChangeInitialAttributes(infos.Speed);
            SetPlayerFury(player, infos.FuryCardIndex);
        }

        /// <summary>
        /// Each call creates a new fury card with a fresh id and replaces the previous one; the
        /// stored fury index is not changed here.
        /// </summary>
        private void SetPlayerFury(ActorType player, int cardIndex)
        {
            int playerIndex = player == ActorType.Player1 ? 0 : 1;

            int cardId = _cardFactory.GenerateCardId();
            var card = _cardFactory.GenerateCardFromDb(cardIndex, cardId);
            card.RegisterOwner(player);

            _furys[playerIndex] = card;
        }

        [Obsolete("This method should called for test purposes only")]
        public void ForceFuries(int player1FuryCardIndex, int player2FuryCardIndex)
        {
            SetPlayerFury(ActorType.Player1, player1FuryCardIndex);
            SetPlayerFury(ActorType.Player2, player2FuryCardIndex);

            SetAssociatedFuryCardIndex(ActorType.Player1, player1FuryCardIndex);
            SetAssociatedFuryCardIndex(ActorType.Player2, player2FuryCardIndex);
        }

        private void OnDrawSpecificCardCommand(DrawSpecificCardCommand command)
        {
            // Zone-level commands act on ActualTargetPlayer's zone, which may differ from the
            // sender.
            GameZone gameZone = GetAssociatedGameZone(command.ActualTargetPlayer);
            gameZone.DrawSpecificCard(command);
        }

        private void OnNotifyPileEmptiedCommand(NotifyPileEmptiedCommand command)
        {
            GameZone gameZone = GetAssociatedGameZone(command.ActualTargetPlayer);
            gameZone.NotifyPileEmptied(command);
        }

        private void OnMoveCardFromSlotCommand(MoveCardFromSlotCommand command)
        {
            GameZone gameZone = GetAssociatedGameZone(command.ActualTargetPlayer);
            gameZone.PerformActionOnCardInSlot(command.Slot, command.MoveCardType, command.Cause);
        }

        private void OnCycleCardInHandCommand(CycleCardInHandCommand command)
        {
            GameZone gameZone = GetAssociatedGameZone(command.ActualTargetPlayer);
            gameZone.CycleCardInHand(command.CardIndex);
        }

        private void OnGainKnowledgeCommand(GainKnowledgeCommand command)
        {
            GameZone gameZone = GetAssociatedGameZone(command.ActualTargetPlayer);
            gameZone.GainKnowledge(command);
        }

        private void OnMoveToSpecificSpaceCommand(MoveToSpecificPositionCommand command)
        {
            // Moves the character on the board with the pushback and teleport flags the command
            // carries.
            _board.MoveCharacterTo(this, command.ActualTargetPlayer, command.Position, command.IsAPushback, command.IsTeleport);
        }

        private void OnExecuteGameActionCommand(ExecuteGameActionCommand command)
        {
            // Runs the forwarded action through the same dispatch that card actions use on the
            // server.
            OnActionLaunched(command.Action);
        }

        /// <summary>
        /// Client replay of a server attack: the start applies the hit with its stored flags; the
        /// end reorients the attacked character, raises AttackEnded with the other player as
        /// attacker and resets the flags.
        /// </summary>
        private void OnNotifyAttackInfoCommand(NotifyAttackInfoCommand command)
        {
            switch (command.AttackInfo)
            {
                case AttackInfo.HitSequenceStarted:
                    _currentAttackFlags = command.HitInfos.AttackFlags;
                    Character character = GetAssociatedCharacter(command.ActualTargetPlayer);
                    character.Hit(command.HitInfos);
                    break;
                case AttackInfo.HitSequenceEnded:
                    ActorType character1 = command.ActualTargetPlayer;
                    ActorType character2 = GameTools.GetOtherPlayer(character1);
                    _board.ReorientCharacter(character1);
                    OnAttackEnded(new AttackEndedArgs() { EventActor = character2, Attacked = character1, AttackFlags = _currentAttackFlags, SourceCardId = command.HitInfos.CardId});
                    _currentAttackFlags = AttackFlags.None;
                    break;
            }
        }

        /// <summary>
        /// Method used to receive the game end info
        /// </summary>
        protected virtual void OnNotifyGameEndCommand(NotifyGameEndCommand command)
        {
            ChangeCurrentState(GameState.Finished);
            _gameResults = command.GameResultInfos;
            if (Menu.IsGameHandledRemotely())
            {
                var loadProfileCommand = new LoadProfileCommand() { IncludeHistory = true };
                Menu.ClientProfileSession.RequestProfileCommand(loadProfileCommand, ProfileDataUpdatedHandler);
            }
            else
            {
                OnGameEnded(new GameEndedArgs() { GameResultInfos = _gameResults});
            }
        }

        private void OnNotifyMissionCompleteCommand(NotifyMissionCompleteCommand command)
        {
            OnMissionCompleted(new MissionCompletedArgs() { MissionId = command.MissionId});
        }

        private void ProfileDataUpdatedHandler(object sender, NodeProfileEventArgs e)
        {
            OnGameEnded(new GameEndedArgs() { GameResultInfos = _gameResults });
        }

        private void OnNotifyIdleServerCommand(NotifyIdleServerCommand command)
        {
            //nothing to do for now
        }

        /// <summary>
        /// Card modifications apply only to a card found on a board; others are ignored.
        /// </summary>
        private void OnNotifyCardModificationCommand(NotifyCardModificationCommand command)
        {
            Card card = FindCardOnBoard(command.CardId);
            if (card == null)
            {
                return;
            }

            switch (command.CardOperation)
            {
                case CardOperation.BurnEffectHasBeenConsumed:
                    // The card's burn effect is marked consumed before the session event is raised
                    // with the slot holding it.
                    card.ForceConsumeBurnEffect();
                    GameZone gameZone = FindGameZoneHoldingThisCard(card);
                    Slot slot = gameZone.GetSlotHoldingThisCard(card);
                    OnCardBurnEffectConsumed(new CardBurnEffectConsumedArgs() { Card = card, Slot = slot});
                    break;
                case CardOperation.EffectHasBeenTriggered:
                    GameZone gameZoneWhereEffectHasBeenTriggered = FindGameZoneHoldingThisCard(card);
                    Slot slotWhereEffectHasBeenTriggered = gameZoneWhereEffectHasBeenTriggered.GetSlotHoldingThisCard(card);
                    OnCardEffectTriggered(new CardEffectTriggeredArgs() { EventActor = command.ActualTargetPlayer, Card = card, Slot = slotWhereEffectHasBeenTriggered });
                    break;
                case CardOperation.TrapHasBeenTriggered:
                    // Traps are triggered through the board by card id.
                    _board.TriggerTrapHostedBy(command.CardId);
                    break;
            }
        }

        private void OnNotifyCardStatusModificationCommand(NotifyCardStatusModificationCommand command)
        {
            Card card = FindCardOnBoard(command.CardId);
            if (card != null)
            {
                // Only Add and Remove change the card; any other operation leaves it as is.
                if (command.StatusOperation == CardStatusOperation.Add)
                {
                    card.AddStatus(command.Status);
                }
                else if (command.StatusOperation == CardStatusOperation.Remove)
                {
                    card.RemoveStatus(command.Status);
                }
            }
        }

        /// <summary>
        /// Client side method used to be notified of timer data with a delay 
        /// </summary>
        /// <param name="command"></param>
        private void OnNotifyTimerDataCommand(NotifyTimerDataCommand command)
        {
            // Besides storing the durations, entering GameStarted resets the accumulated state
            // time so the countdown restarts from the new duration.
            _activePlayerTurnDurationInMilliseconds = command.TurnDuration;
            _activePlayerDisplayedTurnDuration = command.DisplayedTurnDuration;

            ChangeCurrentState(GameState.GameStarted);
        }

        /// <summary>
        /// Overwrites both local time banks with the server's values.
        /// </summary>
        private void OnSynchronizeInfosCommand(SynchronizeInfosCommand command)
        {
            _timeBanks[0] = command.P1TimeBank;
            _timeBanks[1] = command.P2TimeBank;
        }
        #endregion
        #region Terminate/Apply player command

        private void OnMulliganCommand(MulliganCommand command)
        {
            // Only the server rerolls the chosen cards.
            if (Owner == ActorType.Server)
            {
                var gameZone = GetAssociatedGameZone(command.ActualTargetPlayer);
                gameZone.Reroll(command.RerolledCardsId);
            }

            // Any target other than Player1 marks Player2's mulligan as done.
            if (command.ActualTargetPlayer == ActorType.Player1)
            {
                _perfomedMulligan[0] = true;
            }
            else
            {
                _perfomedMulligan[1] = true;
            }

            OnMulliganPerformed(new MulliganPerformedArgs() { EventActor = command.ActualTargetPlayer });

            // The first turn begins only when both mulligans are done; StartNewTurn sets the state
            // itself, and the extra GameStarted transition when nobody is awaited resets the state
            // timer once more.
            if (_perfomedMulligan[0] && _perfomedMulligan[1])
            {
                StartNewTurn();
                if (!(_waitFor[0] || _waitFor[1]))
                {
                    ChangeCurrentState(GameState.GameStarted);
                }
            }
        }

        private void OnPlayCardCommand(PlayCardCommand command)
        {
            // Poison is checked before and after playing the card, so only a character poisoned
            // before and still poisoned after takes damage.
            var character = GetAssociatedCharacter(command.ActualTargetPlayer);
            bool wasPoisonned = character.CurrentStatus == CharacterStatus.Poisoned;

            var gameZone = GetAssociatedGameZone(command.ActualTargetPlayer);
            gameZone.PlayCard(character, command.CardId, false);

            if (Owner == ActorType.Server)
            {
                bool isPoisoned2 = character.CurrentStatus == CharacterStatus.Poisoned;

                // On the server a poisoned player takes 1 poison damage, shown as an injury, for
                // each card played; the action goes through OnInflictDamageAction so damage
                // modifiers apply.
                if (wasPoisonned && isPoisoned2)
                {
                    var holder = new InflictDamageGameplayActionHolder
                    {
                        TargetPlayer = PlayerType.Player,
                        BaseValueType = ActionValueType.Constant,
                        BaseConstantValue = 1,
                        DamageType = DamageType.Poison,
                        VisualDamageType = VisualDamageType.Injury
                    };
                    var action = new InflictDamageGameplayAction
                    {
                        TargetActor = command.ActualTargetPlayer,
                        CardId = command.CardId
                    };
                    action.RegisterOwnerPlayer(command.ActualTargetPlayer);
                    action.ResolveInfos(holder);
                    OnInflictDamageAction(action);

                }
            }
        }


        private void OnMoveActionCommand(MoveActionCommand command)
        {
            var character = GetAssociatedCharacter(command.ActualTargetPlayer);
            // Distance is measured from the current position before the move, and the moves are
            // consumed on every session.
            int distanceToMove = GetDistanceToPlayer(command.ActualTargetPlayer, command.Position);
            character.ConsumeMoves(distanceToMove);

            // Only the server moves the character on the board.
            if (_owner == ActorType.Server)
            {
                _board.MoveCharacterTo(this, command.ActualTargetPlayer, command.Position, false, false);
            }
        }

        private void OnLaunchFuryCommand(LaunchFuryCommand command)
        {
            UnleashFury(command.ActualTargetPlayer, false);
        }

        private void OnPayAbilityCostCommand(PayAbilityCostCommand command)
        {
            Character character = GetAssociatedCharacter(command.ActualTargetPlayer);
            GameZone gameZone = GetAssociatedGameZone(command.ActualTargetPlayer);
            gameZone.LaunchPayableAbility(character, command.CardId);
        }

        /// <summary>
        /// Builds the attack flags from board geometry: same orientation gives Back, otherwise
        /// Front; same orientation in contact adds Backstab; contact gives HandToHand, otherwise
        /// Ranged; Cornered and Centered depend on the attacked position. For example a hit from
        /// behind in contact on a board limit gives Back, Backstab, HandToHand and Cornered.
        /// </summary>
        public AttackFlags AnalyzeAttackType(ActorType attacker, ActorType attacked)
        {
            AttackFlags attackFlags = AttackFlags.None;

            bool sameOrientation = _board.HaveCharactersSameOrientation();
            attackFlags = attackFlags.Add<AttackFlags>(sameOrientation ? AttackFlags.Back : AttackFlags.Front);

            bool inContact = _board.AreBothCharactersInContact();
            if (sameOrientation && inContact)
            {
                attackFlags = attackFlags.Add<AttackFlags>(AttackFlags.Backstab);
            }

            attackFlags = attackFlags.Add<AttackFlags>(inContact ? AttackFlags.HandToHand : AttackFlags.Ranged);

            if (_board.IsOnBoardLimit(attacked))
            {
                attackFlags = attackFlags.Add<AttackFlags>(AttackFlags.Cornered);
            }

            if (_board.IsOnCenter(attacked))
            {
                attackFlags = attackFlags.Add<AttackFlags>(AttackFlags.Centered);
            }

            return attackFlags;
        }

        /// <summary>
        /// A one-step push move built like a card action and run through OnMoveAction, which
        /// delegates it to the board.
        /// </summary>
        private void PushbackCharacter(ActorType character)
        {
            var holder = new MoveGameplayActionHolder
            {
                MoveType = MoveType.Push,
                StepType = MoveStepType.Constant,
                StepAmount = 1
            };
            var action = new MoveGameplayAction
            {
                TargetActor = character,
                Pushback = true
            };
            action.ResolveInfos(holder);
            OnMoveAction(action);
        }

        /// <summary>
        /// Client side method used to notify the close of Turn
        /// </summary>
        private void OnEndTurnCommand(EndTurnCommand command)
        {
            if (_owner == ActorType.Server)
            {
                OnPlayerTurnEnded(new PlayerTurnEndedArgs() { EventActor = _activePlayer });

                GameZone gameZoneActivePlayer = GetAssociatedGameZone(_activePlayer);
                gameZoneActivePlayer.StopBeingActive();

                ForwardCommandFromServerToClients(command);
            }

            OnEndTurn();
        }

        private void OnConcedeCommand(ConcedeCommand command)
        {
            // The sender is the loser.
            OnGameLost(this, new GameLostArgs() { EventActor = command.Sender, Cause = GameLostCause.Concede});
        }

        /// <summary>
        /// Inflicts a constant 666 damage on the other player through the same inflict-damage path
        /// as cards.
        /// </summary>
        private void OnForceWinCommand(ForceWinCommand command)
        {
            var otherCharacter = GameTools.GetOtherPlayer(command.ActualTargetPlayer);

            var holder = new InflictDamageGameplayActionHolder
            {
                TargetPlayer = PlayerType.Player,
                BaseValueType = ActionValueType.Constant,
                BaseConstantValue = 666,
            };
            var action = new InflictDamageGameplayAction
            {
                TargetActor = otherCharacter
            };
            action.RegisterOwnerPlayer(command.ActualTargetPlayer);
            action.ResolveInfos(holder);
            OnInflictDamageAction(action);
        }

        /// <summary>
        /// Heals the difference between InitialHitPoints and current life; for example with an
        /// initial value of 30 and 12 life left, it heals 18.
        /// </summary>
        private void OnRestoreLifeCommand(RestoreLifeCommand command)
        {
            var holder = new HealGameplayActionHolder
            {
                TargetPlayer = PlayerType.Player,
                BaseValueType = ActionValueType.Constant,
                BaseConstantValue = GlobalConstants.InitialHitPoints - GetCharacterLife(command.ActualTargetPlayer),
            };

            var action = new HealGameplayAction
            {
                TargetActor = command.ActualTargetPlayer
            };

            action.ResolveInfos(holder);
            OnHealGameplayAction(action);
        }

        /// <summary>
        /// Unlocks 10 energy slots, then runs the same action object a second time after changing
        /// the holder's type and amount.
        /// </summary>
        private void OnUnlockAllEnergySlotsCommand(UnlockAllEnergySlotsCommand command)
        {
            var holder = new EnergyGameplayActionHolder
            {
                TargetPlayer = PlayerType.Player,
                EnergyActionType = EnergyActionType.Unlock,
                Amount = 10,
            };

            var action = new EnergyGameplayAction
            {
                TargetActor = command.ActualTargetPlayer
            };

            action.ResolveInfos(holder);
            OnEnergyGameplayAction(action);

            holder.EnergyActionType = EnergyActionType.TemporaryGain;
            holder.Amount = 10;
            OnEnergyGameplayAction(action);
        }

        /// <summary>
        /// Server side method used to receive the played replay command
        /// </summary>
        private void OnNextReplayStepCommand(NextReplayStepCommand command)
        {
            var replayGameplayCommand = _replayer.GetNextCommand();

            if (replayGameplayCommand != null)
            {
                OnGameCommand(replayGameplayCommand);
            }
        }
        #endregion
        #endregion
        #region Gameplay Evergreen Mechanism

        #region Register Gameplay events generated

        /// <summary>
        /// Subscribes the session to zones, characters, board and its own attack, turn and fury
        /// events, so all of them reach OnGameplayEvent and the cards on board.
        /// </summary>
        protected void ListenGameplayEvents()
        {
            foreach (GameZone gameZone in _gameZones)
            {
                ListenGameZoneGameplayEvents(gameZone);
            }

            foreach (Character character in _characters)
            {
                ListenCharacterGameplayEvents(character);
            }

            _board.CharacterMoved += OnGameplayEvent;
            _board.RandomnessOccured += OnRandomnessOccured;
            _board.TrapDisappeared += OnTrapDisappeared;

            AttackStarted += OnGameplayEvent;
            AttackEnded += OnGameplayEvent;
            PlayerTurnBegan += OnGameplayEvent;
            PlayerTurnEnded += OnGameplayEvent;

            FuryUnleashed += OnGameplayEvent;
        }

        /// <summary>
        /// Zone losses go to OnGameLost and random draws to OnRandomnessOccured.
        /// </summary>
        private void ListenGameZoneGameplayEvents(GameZone gameZone)
        {
            gameZone.CardPlayed += OnGameplayEvent;
            gameZone.CardDrawn += OnGameplayEvent;
            gameZone.CardCrushed += OnGameplayEvent;
            gameZone.CardCycled += OnGameplayEvent;
            gameZone.CardDiscarded += OnGameplayEvent;
            gameZone.CardDestroyed += OnGameplayEvent;
            gameZone.CardRemovedFromBoard += OnGameplayEvent;
            gameZone.CardRunningOutOfFading += OnGameplayEvent;
            gameZone.CardPaidAbilityActivated += OnGameplayEvent;

            gameZone.GameLost += OnGameLost;
            gameZone.RandomnessOccured += OnRandomnessOccured;
        }

        /// <summary>
        /// Stat modifier events keep card-bound modifiers in sync, and a death goes to
        /// CharacterDiedHandler.
        /// </summary>
        private void ListenCharacterGameplayEvents(Character character)
        {
            character.EnergyUnlocked += OnGameplayEvent;
            character.StatModifierCreated += OnStatModifierCreatedHandler;
            character.StatModifierDestroyed += OnStatModifierDestroyedHandler;
            character.GuardStatusModified += OnGameplayEvent;
            character.CharacterDamaged += OnGameplayEvent;
            character.CharacterDied += CharacterDiedHandler;
            character.ArmorUpdated += OnGameplayEvent;
        }

        /// <summary>
        /// Removes exactly the subscriptions ListenGameplayEvents added, on the current zones,
        /// characters and board.
        /// </summary>
        private void ClearGameplayEvents()
        {
            foreach (GameZone gameZone in _gameZones)
            {
                ClearGameZoneGameplayEvents(gameZone);
            }
            foreach (Character character in _characters)
            {
                ClearCharacterGameplayEvents(character);
            }

            _board.CharacterMoved -= OnGameplayEvent;
            _board.RandomnessOccured -= OnRandomnessOccured;
            _board.TrapDisappeared -= OnTrapDisappeared;

            AttackStarted -= OnGameplayEvent;
            AttackEnded -= OnGameplayEvent;
            PlayerTurnBegan -= OnGameplayEvent;
            PlayerTurnEnded -= OnGameplayEvent;

            FuryUnleashed -= OnGameplayEvent;
        }

        private void ClearGameZoneGameplayEvents(GameZone gameZone)
        {
            gameZone.CardPlayed -= OnGameplayEvent;
            gameZone.CardDrawn -= OnGameplayEvent;
            gameZone.CardCrushed -= OnGameplayEvent;
            gameZone.CardCycled -= OnGameplayEvent;
            gameZone.CardDiscarded -= OnGameplayEvent;
            gameZone.CardDestroyed -= OnGameplayEvent;
            gameZone.CardRemovedFromBoard -= OnGameplayEvent;
            gameZone.CardRunningOutOfFading -= OnGameplayEvent;
            gameZone.CardPaidAbilityActivated -= OnGameplayEvent;

            gameZone.GameLost -= OnGameLost;
            gameZone.RandomnessOccured -= OnRandomnessOccured;
        }

        private void ClearCharacterGameplayEvents(Character character)
        {
            character.EnergyUnlocked -= OnGameplayEvent;
            character.StatModifierCreated -= OnStatModifierCreatedHandler;
            character.StatModifierDestroyed -= OnStatModifierDestroyedHandler;
            character.GuardStatusModified -= OnGameplayEvent;
            character.CharacterDamaged -= OnGameplayEvent;
            character.CharacterDied -= CharacterDiedHandler;
            character.ArmorUpdated -= OnGameplayEvent;
        }
        #endregion
        #region Process generated gameplay events

        /// <summary>
        /// Stamps this session on the event, updates board bookkeeping for cards entering and
        /// leaving, and ends stat modifiers whose condition is met, on every owner; only the server
        /// then lets cards react.
        /// </summary>
        private void OnGameplayEvent(object sender, GameplayEventArgs eventArguments)
        {
            eventArguments.GameSession = this;

            CardPlayedArgs cardPlayedArguments = eventArguments as CardPlayedArgs;
            if (cardPlayedArguments != null)
            {
                OnCardEnteredBoard(cardPlayedArguments);
            }

            CardRemovedFromBoardArgs cardRemovedArguments = eventArguments as CardRemovedFromBoardArgs;
            if (cardRemovedArguments != null)
            {
                OnCardRemovedFromBoard(cardRemovedArguments);
            }

            ForwardStatModifierEndConditionsToCharacters(eventArguments);

            if (Owner == ActorType.Server)
            {
                // At 15 launched actions within one command, events stop reaching cards and an
                // error is logged with the database ids of all cards on board; the bookkeeping
                // above has already run.
                if (_actionsCount >= 15)
                {
                    var msg = "WARNING: " + _actionsCount.ToString() + " different actions have been launched, there must be a recursivity issue";
                    msg += "\nCards on board : ";
                    msg += GetDisplayableBoardCardsId();
                    UnityEngine.Debug.LogError(msg);
                    return;
                }
                GameZone gameZone = GetAssociatedGameZone(ActivePlayer);
                GameZone otherGameZone = GetAssociatedGameZone(GameTools.GetOtherPlayer(ActivePlayer));
                IEnumerable<Card> cardCollection;

                // Order matters: cards being played react before equipped cards, and within each
                // group the active player's cards before the opponent's.
                cardCollection = gameZone.GetCardsBeingPlayed();
                foreach (Card card in cardCollection)
                {
                    card.OnGameEvent(eventArguments);
                }
                cardCollection = otherGameZone.GetCardsBeingPlayed();
                foreach (Card card in cardCollection)
                {
                    card.OnGameEvent(eventArguments);
                }

                cardCollection = gameZone.GetEquipedCards();
                foreach (Card card in cardCollection)
                {
                    card.OnGameEvent(eventArguments);
                }
                cardCollection = otherGameZone.GetEquipedCards();
                foreach (Card card in cardCollection)
                {
                    card.OnGameEvent(eventArguments);
                }
            }
        }

        /// <summary>
        /// Space-separated database ids of Player1's board cards followed by Player2's, with a
        /// trailing space.
        /// </summary>
        private string GetDisplayableBoardCardsId()
        {
            GameZone gameZone = GetAssociatedGameZone(ActorType.Player1);
            var os = gameZone.GetAllCardOnBoard().ToList();
            gameZone = GetAssociatedGameZone(ActorType.Player2);
            os.AddRange(gameZone.GetAllCardOnBoard());
            string aggregate = os.Aggregate(string.Empty, (current, card) => current + (card.CardInfo.DatabaseId + " "));
            return aggregate;
        }

        /// <summary>
        /// PlayedTurn is later compared with _turn to tell whether an equipment card entered the
        /// board this turn.
        /// </summary>
        private void OnCardEnteredBoard(CardPlayedArgs cardPlayedArguments)
        {
            cardPlayedArguments.Card.PlayedTurn = _turn;
            if (cardPlayedArguments.Card.IsTrap)
            {
                _board.SpawnTrapHostedBy(cardPlayedArguments.Card);
            }

            // Only server listen card events
            if (Owner == ActorType.Server)
            {
                Card card = cardPlayedArguments.Card;
                // Observing the card routes each action it launches into OnActionLaunched.
                ObserveAllActionsOf(card);

                card.CardBurnEffectConsumed += OnCardBurnEffectConsumed;
                card.CardEffectTriggered += OnCardEffectTriggered;
            }
        }

        /// <summary>
        /// Undoes OnCardEnteredBoard: server subscriptions are removed, each character is told the
        /// card left, its trap leaves the board, and the card's internal flags are reset.
        /// </summary>
        private void OnCardRemovedFromBoard(CardRemovedFromBoardArgs cardRemovedArguments)
        {
            // Only server listen card events
            if (Owner == ActorType.Server)
            {
                Card card = cardRemovedArguments.Card;
                UnobserveAllActionsOf(card);

                card.CardBurnEffectConsumed -= OnCardBurnEffectConsumed;
                card.CardEffectTriggered -= OnCardEffectTriggered;
            }

            foreach (Character character in _characters)
            {
                character.OnCardRemovedFromBoard(cardRemovedArguments.Card);
            }

            if (cardRemovedArguments.Card.IsTrap)
            {
                _board.RemoveTrapHostedBy(cardRemovedArguments.Card);
            }

            cardRemovedArguments.Card.ResetInternalFlags();
        }

        /// <summary>
        /// Special cards produce no notification; others are queued and sent after the current
        /// command has been relayed.
        /// </summary>
        private void OnCardBurnEffectConsumed(object sender, CardBurnEffectConsumedArgs e)
        {
            if (!e.Card.IsSpecial)
            {
                var command = new NotifyCardModificationCommand()
                {
                    Sender = ActorType.Server,
                    Receiver = ActorType.AllPlayers,
                    CardId = e.Card.SessionId,
                    CardOperation = CardOperation.BurnEffectHasBeenConsumed
                };
                _commandsQueue.Add(command);
            }
        }

        /// <summary>
        /// Unlike the queued burn notification, this one is sent immediately, naming the player the
        /// effect concerns.
        /// </summary>
        private void OnCardEffectTriggered(object sender, CardEffectTriggeredArgs e)
        {
            if (!e.Card.IsSpecial)
            {
                var command = new NotifyCardModificationCommand()
                {
                    Sender = ActorType.Server,
                    Receiver = ActorType.AllPlayers,
                    ActualTargetPlayer = e.EventActor,
                    CardId = e.Card.SessionId,
                    CardOperation = CardOperation.EffectHasBeenTriggered
                };
                NetworkGateway.Send(command);
            }
        }

        /// <summary>
        /// Server side: reveals a triggered trap to the opponent, notifies the clients
        /// and discards the trap card.
        /// </summary>
        private void OnTrapDisappeared(object sender, TrapDisappearedArgs e)
        {
            // Order: the trap is revealed to the opponent, clients learn it was triggered, cards
            // react through OnGameplayEvent, and then the server zone discards it.
            if (Owner == ActorType.Server && e.HasBeenTriggered)
            {
                var knowledgeCommand = new GainKnowledgeCommand()
                {
                    Sender = ActorType.Server,
                    Receiver = GameTools.GetOtherPlayer(e.EventActor),
                    ActualTargetPlayer = e.EventActor,
                    SessionId = e.ReferenceCard.SessionId,
                    DatabaseId = e.ReferenceCard.DatabaseId
                };
                NetworkGateway.Send(knowledgeCommand);

                var command = new NotifyCardModificationCommand()
                {
                    Sender = ActorType.Server,
                    Receiver = ActorType.AllPlayers,
                    ActualTargetPlayer = e.EventActor,
                    CardId = e.ReferenceCard.SessionId,
                    CardOperation = CardOperation.TrapHasBeenTriggered
                };
                NetworkGateway.Send(command);
                
                OnGameplayEvent(sender, e);

                Card card = e.ReferenceCard;
                FullKnowledgeGameZone gameZone = GetAssociatedServerGameZone(card.OwnerPlayer);
                if(gameZone != null)
                {
                    gameZone.DiscardCard(card);
                }
            }
        }

        /// <summary>
        /// Maps event kinds to modifier end conditions: attack ended, turn began, turn ended and
        /// card played, the last one also passing the played card's type.
        /// </summary>
        private void ForwardStatModifierEndConditionsToCharacters(GameplayEventArgs eventArguments)
        {
            AttackEndedArgs attackEvent = eventArguments as AttackEndedArgs;
            if (attackEvent != null)
            {
                ForwardStatModifierEndConditionToCharacters(StatModifierEndCondition.EndOfTheNextAttack, eventArguments.EventActor, CardType.Any);
            }

            PlayerTurnBeganArgs turnBeganEvent = eventArguments as PlayerTurnBeganArgs;
            if (turnBeganEvent != null)
            {
                ForwardStatModifierEndConditionToCharacters(StatModifierEndCondition.BeginningOfNextTurn, eventArguments.EventActor, CardType.Any);
            }

            PlayerTurnEndedArgs turnEndedEvent = eventArguments as PlayerTurnEndedArgs;
            if (turnEndedEvent != null)
            {
                ForwardStatModifierEndConditionToCharacters(StatModifierEndCondition.EndOfTurn, eventArguments.EventActor, CardType.Any);
            }

            CardPlayedArgs cardPlayedEvent = eventArguments as CardPlayedArgs;
            if (cardPlayedEvent != null)
            {
                ForwardStatModifierEndConditionToCharacters(StatModifierEndCondition.CardOfGivenTypeIsPlayed, eventArguments.EventActor, cardPlayedEvent.Card.CardType);
            }
        }

        /// <summary>
        /// Every character is notified, whichever one the triggering actor is.
        /// </summary>
        private void ForwardStatModifierEndConditionToCharacters(StatModifierEndCondition endCondition, ActorType triggeringActor, CardType cardType)
        {
            foreach (Character character in _characters)
            {
                character.OnStatModifiersEndCondition(endCondition, triggeringActor, cardType);
            }
        }

        private void OnRandomnessOccured(object sender, EventArgs e)
        {
            _randomResultInLastResolution = true;
        }

        #endregion
        #region Game lost steps

        /// <summary>
        /// A loss is stored and processed at once unless a command is running, in which case
        /// OnGameCommand processes it at its end; a later loss before processing replaces the
        /// earlier one.
        /// </summary>
        protected void OnGameLost(object sender, GameLostArgs eventArgs)
        {
            _gameLostInfos = eventArgs;

            if (!_commandBeingProcessed)
            {
                ProcessGameLost();
            }
        }

        private bool HasGameLostBeenDetected()
        {
            return _gameLostInfos != null;
        }

        /// <summary>
        /// Ends the game: the state becomes Finished, the replay closes, the winner is the other
        /// player, and the node session receives classes, cause and remaining life of both players
        /// before the pending loss is cleared.
        /// </summary>
        private void ProcessGameLost()
        {
            ChangeCurrentState(GameState.Finished);

            ActorType loser = _gameLostInfos.EventActor;
            ActorType winner = GameTools.GetOtherPlayer(_gameLostInfos.EventActor);

            if (_replayer != null)
            {
                _replayer.CloseReplayFile();
            }

            // The counter restarts before subscribing, so the two expected results are counted
            // from zero.
            _receivedGameResults = 0;
            _nodeSession.GameResultAvailable += GameResultAvailableHandler;
            Logger.Log(string.Format("[GameInstance #{0}] GameEndedCause: {1}",_giuid, _gameLostInfos.Cause));
            _nodeSession.NotifyGameWinner(winner, GetCharacterClass(winner), GetCharacterClass(loser), _gameLostInfos.Cause, GetCharacterLife(winner), GetCharacterLife(loser));

            _gameLostInfos = null;
        }

        /// <summary>
        /// Each result is sent to the player it belongs to; after the second one the handler
        /// unsubscribes and the node session is told the game ended.
        /// </summary>
        private void GameResultAvailableHandler(object sender, GameResultArgs e)
        {
            ++_receivedGameResults;
            var gameEndedCommand = new NotifyGameEndCommand { GameResultInfos = e.Infos };
            SendInitiatedServerCommand(gameEndedCommand, e.Infos.Player);

            if (_receivedGameResults == 2)
            {
                _nodeSession.GameResultAvailable -= GameResultAvailableHandler;
                _nodeSession.NotifyGameEnd();
            }
        }

        /// <summary>
        /// A mission completion reported by the node session is sent to the player who completed
        /// it.
        /// </summary>
        private void MissionCompleteHandler(object sender, MissionCompletedArgs e)
        {
            var missionCompleteCommand = new NotifyMissionCompleteCommand { MissionId = e.MissionId};
            SendInitiatedServerCommand(missionCompleteCommand, e.Actor);
        }
        #endregion

        #region Process gameplay actions
        /// <summary>
        /// Maps each action type to its handler; as with commands, adding a type that is already
        /// present throws.
        /// </summary>
        private void RegisterGameplayActionHandlers()
        {
            RegisteGameplayActionHandler<DrawGameplayAction>(OnDrawAction);
            RegisteGameplayActionHandler<StatModifierAction>(OnStatModifierAction);
            RegisteGameplayActionHandler<DamageModifierAction>(OnDamageModifierAction);
            RegisteGameplayActionHandler<MoveGameplayAction>(OnMoveAction);
            RegisteGameplayActionHandler<MoveCardGameplayAction>(OnMoveCardAction);
            RegisteGameplayActionHandler<InflictDamageGameplayAction>(OnInflictDamageAction);
            RegisteGameplayActionHandler<AbsorbDamageGameplayAction>(OnAbsorbDamageAction);
            RegisteGameplayActionHandler<EnergyGameplayAction>(OnEnergyGameplayAction);
            RegisteGameplayActionHandler<StatusGameplayAction>(OnStatusGameplayAction);
            RegisteGameplayActionHandler<UnleashFuryGameplayAction>(OnFuryGameplayAction);
            RegisteGameplayActionHandler<AttackGameplayAction>(OnAttackGameplayAction);
            RegisteGameplayActionHandler<HealGameplayAction>(OnHealGameplayAction);
            RegisteGameplayActionHandler<CardStatusGameplayAction>(OnCardStatusGameplayAction);
            RegisteGameplayActionHandler<ModifyCardGameplayAction>(OnModifyCardGameplayAction);
        }

        /// <summary>
        /// Lookup uses the exact runtime type, so a subclass of a registered action finds no
        /// handler.
        /// </summary>
        private void RegisteGameplayActionHandler<TGameplayAction>(Action<TGameplayAction> onGameplayAction) where TGameplayAction : GameplayAction
        {
            _gameplayActionHandlers.Add(typeof(TGameplayAction), (gameplayAction)=> onGameplayAction((TGameplayAction)gameplayAction));
        }

        private void ObserveAllActionsOf(Card card)
        {
            card.RegisterObserverOnActions(OnActionLaunched);
        }

        private void UnobserveAllActionsOf(Card card)
        {
            card.UnregisterObserverOnActions(OnActionLaunched);
        }

        /// <summary>
        /// Entry point for every gameplay action; on the server it counts actions and resolves
        /// random choices before dispatching by type.
        /// </summary>
        private void OnActionLaunched(GameplayAction action)
        {
            if (Owner == ActorType.Server)
            {
                _actionsCount++;
            }


            // A random action picks uniformly among the main action and its additional actions,
            // keeping only those that will not fumble; for example if the main action fumbles and
            // two additional actions do not, Next(2) picks one of those two.
            if (Owner == ActorType.Server && action.RandomAction)
            {
                var possibleActionsAndAdditionalActions = new List<GameplayAction>();
                if (!action.WillFumble(this))
                {
                    possibleActionsAndAdditionalActions.Add(action);
                }
                possibleActionsAndAdditionalActions.AddRange(action.AdditionalActions.Where(additionalAction => !additionalAction.WillFumble(this)));

                // When every candidate fumbles, the action does nothing and no randomness is
                // recorded.
                if (possibleActionsAndAdditionalActions.Count <= 0)
                {
                    return;
                }

                int actionIndex = _rng.Next(possibleActionsAndAdditionalActions.Count);
                action = possibleActionsAndAdditionalActions[actionIndex];

                OnRandomnessOccured(this, null);
            }

            if (Owner == ActorType.Invalid)
            {
                InternalLog("Action launched : " + action);
            }

            Action<GameplayAction> handler;
            if (_gameplayActionHandlers.TryGetValue(action.GetType(), out handler))
            {
                handler(action);
            }
            else
            {
                // Unlike unknown commands, an unknown action type throws.
                throw new NotImplementedException("Unsupported GameplayAction");
            }
        }

        private void OnDrawAction(DrawGameplayAction action)
        {
            GameZone gameZone = GetAssociatedGameZone(action.TargetActor);
            gameZone.DrawCard(action);
        }

        /// <summary>
        /// Weapon modifiers are tied to the target's equipped weapon by session id; a modifier
        /// lasting until the next attack that targets the opponent gets InvertOwner set.
        /// </summary>
        private void OnStatModifierAction(StatModifierAction action)
        {
            var character = GetAssociatedCharacter(action.TargetActor);

            if (action.IsWeaponModifier)
            {
                var weapon = GetWeapon(action.TargetActor);
                if (weapon != null)
                {
                    action.WeaponCardId = weapon.SessionId;

                    if (action.EndCondition == StatModifierEndCondition.EndOfTheNextAttack && action.TargetPlayer == PlayerType.Opponent)
                    {
                        action.InvertOwner = true;
                    }
                }
            }

            // The value is evaluated before the modifier is added, so Attribute-based values read
            // the attribute as it is now.
            int value = EvaluateActionValue(action);
            character.AddNewStatModifier(action, value);

            //Forward the command to the client in case of controlled abilities. (I.E: Spells)
            ForwardSimpleGameActionToClients(action);
        }


        /// <summary>
        /// Registered so DamageModifierAction dispatches without throwing; it changes no state.
        /// </summary>
        private void OnDamageModifierAction(DamageModifierAction action)
        {
        }

        /// <summary>
        /// Constant returns the given value, Attribute reads the live attribute of the given
        /// player, and any other value type yields 0.
        /// </summary>
        private int EvaluateActionValue(ActionValueType valueType, int value, ActorType player, AttributeType referenceAttribute)
        {
            int result = 0;

            switch (valueType)
            {
                case ActionValueType.Constant:
                    result = value;
                    break;
                case ActionValueType.Attribute:
                    result = GetPlayerAttribute(player, referenceAttribute);
                    break;
            }

            return result;
        }

        /// <summary>
        /// The player whose attribute is read comes from the action's GetBaseAttributeActor.
        /// </summary>
        public int EvaluateActionValue(GameplayAction action)
        {
            ActorType actor = action.GetBaseAttributeActor();

            int actionValue = EvaluateActionValue(action.BaseValueType, action.BaseConstantValue, actor, action.BaseReferenceAttributeType);

            return actionValue;
        }

        /// <summary>
        /// Server only; the action is sent to all players with ActualTargetPlayer set to the player
        /// opposite the action's target.
        /// </summary>
        private void ForwardSimpleGameActionToClients(GameplayAction action)
        {
            if (_owner != ActorType.Server)
            {
                return;
            }

            var command = new ExecuteGameActionCommand()
            {
                Sender = ActorType.Server,
                Receiver = ActorType.AllPlayers,
                Action = action,
                ActualTargetPlayer = GameTools.GetOtherPlayer(action.TargetActor)
            };
            NetworkGateway.Send(command);
        }

        private void OnMoveAction(MoveGameplayAction action)
        {
            // Rotations are done and forwarded here; every other move type is delegated to the
            // board along with this session.
            if (action.MoveType == MoveType.Rotate)
            {
                _board.RotateCharacter(action.TargetActor);
                ForwardSimpleGameActionToClients(action);
            }
            else
            {
                _board.ExecuteMoveAction(action, this);
            }
        }

        private void OnMoveCardAction(MoveCardGameplayAction action)
        {
            GameZone gameZone = GetAssociatedGameZone(action.TargetActor);
            gameZone.PerformActionOnCard(action);
        }

        /// <summary>
        /// Combat damage becomes a spell attack with range -1 so modifiers, pushback and attack
        /// events apply; life loss and poison apply modifiers without attack flags and damage the
        /// character directly; other damage types do nothing here.
        /// </summary>
        private void OnInflictDamageAction(InflictDamageGameplayAction action)
        {

            int value = EvaluateActionValue(action);
            switch (action.DamageType)
            {
                case DamageType.CombatDamage:
                    var weaponHolder = new AttackGameplayActionHolder()
                    {
                        TargetPlayer = action.TargetPlayer,
                        Value = value,
                        VisualDamageType = action.VisualDamageType,
                        Range = -1,
                        EmitterType = AttackEmitterType.Spell
                    };

                    var weaponAttackAction = new AttackGameplayAction()
                    {
                        TargetActor = action.TargetActor,
                        CardType = action.CardType,
                        CardId = action.CardId
                    };
                    weaponAttackAction.RegisterOwnerPlayer(action.OwnerPlayer);
                    weaponAttackAction.ResolveInfos(weaponHolder);
                    OnAttackGameplayAction(weaponAttackAction);
                    break;
                case DamageType.LifeLoss:
                case DamageType.Poison:
                    value = ApplyDamageModifiers(action.TargetActor, value, action.CardType, action.DamageType, AttackFlags.None);

                    var character = GetAssociatedCharacter(action.TargetActor);
                    character.Damage(value, action.DamageType, action.VisualDamageType, action.OwnerPlayer, action.CardId);
                    ForwardSimpleGameActionToClients(action);
                    break;
            }
        }

        /// <summary>
        /// Adds each matching aura's value to the damage: the damaged player's own auras that apply
        /// to the opponent and the other player's auras that apply to the player. For example 5
        /// base with auras worth +1 and -2 gives 4, and the sum is not clamped here.
        /// </summary>
        private int ApplyDamageModifiers(ActorType player, int damage, CardType cardType, DamageType damageType, AttackFlags attackFlags)
        {
            var enemyAuraActions = GetAssociatedGameZone(player).GetEquipedAuraActionsActivatedBy(PlayerType.Opponent, cardType, damageType, attackFlags);
            foreach (GameplayAction action in enemyAuraActions)
            {
                int value = EvaluateActionValue(action);
                damage += value;
            }

            ActorType otherPlayer = GameTools.GetOtherPlayer(player);
            var aliedAuraActions = GetAssociatedGameZone(otherPlayer).GetEquipedAuraActionsActivatedBy(PlayerType.Player, cardType, damageType, attackFlags);
            foreach (GameplayAction action in aliedAuraActions)
            {
                int value = EvaluateActionValue(action);
                damage += value;
            }

            return damage;
        }

        /// <summary>
        /// Moves, armor and energy come from the character, cards in hand from the hand, and weapon
        /// attack and range from the weapon slot clamped at zero; without a weapon, or for any
        /// other attribute, the result is 0.
        /// </summary>
        public int GetPlayerAttribute(ActorType player, AttributeType attribute)
        {
            var character = GetAssociatedCharacter(player);

            switch (attribute)
            {
                case AttributeType.Moves:
                case AttributeType.Armor:
                case AttributeType.Energy:
                    return character.GetAttribute(attribute);
                case AttributeType.CardsInHand:
                    return GetCardsInHandCount(player);
                case AttributeType.WeaponAttackValue:
                case AttributeType.WeaponRangeValue:
                    GameZone gameZone = GetAssociatedGameZone(player);
                    Card card = gameZone.GetSlot(SlotType.Weapon).Card;
                    if (card == null)
                    {
                        return 0;
                    }
                    if (attribute == AttributeType.WeaponAttackValue)
                    {
                        int attackValue = card.GetAttackValue();
                        attackValue = Math.Max(attackValue, 0);
                        return attackValue;
                    }
                    int attackRange = card.GetAttackRange();
                    attackRange = Math.Max(attackRange, 0);
                    return attackRange;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Absorbed damage becomes armor of the evaluated value.
        /// </summary>
        private void OnAbsorbDamageAction(AbsorbDamageGameplayAction action)
        {
            Character character = GetAssociatedCharacter(action.TargetActor);
            int value = EvaluateActionValue(action);
            character.AddArmor(value);

            ForwardSimpleGameActionToClients(action);
        }

        private void OnEnergyGameplayAction(EnergyGameplayAction action)
        {
            Character character = GetAssociatedCharacter(action.TargetActor);
            character.ExecuteEnergyAction(action);
            ForwardSimpleGameActionToClients(action);
        }

        /// <summary>
        /// None leaves the status unchanged; guard activation is applied separately.
        /// </summary>
        private void OnStatusGameplayAction(StatusGameplayAction action)
        {
            Character character = GetAssociatedCharacter(action.TargetActor);
            if (action.Status != CharacterStatus.None)
            {
                character.ChangeStatus(action.Status);
            }

            if (action.ActivateGuard)
            {
                character.ActivateGuard();
            }

            ForwardSimpleGameActionToClients(action);
        }

        private void OnCardStatusGameplayAction(CardStatusGameplayAction action)
        {
            GameZone gameZone = GetAssociatedGameZone(action.TargetActor);
            gameZone.ExecuteCardStatusGameplayAction(action);
        }

        public bool IsActivePlayer(ActorType player)
        {
            return player == ActivePlayer;
        }

        /// <summary>
        /// Applies effects that trigger at the end of the turn.
        /// Switches the active player.
        /// Calls StartNewTurn().
        /// </summary>
        public virtual void OnEndTurn()
        {
            IncreasePlayedTurnCount(_activePlayer);

            Character character = GetAssociatedCharacter(_activePlayer);
            character.OnTurnEnd(_temporary);

            if (!_hasActivePlayerPerfomedAggression)
            {
                character.ActivateGuard();
            }

            if (_owner != ActorType.Server)
            {
                OnPlayerTurnEnded(new PlayerTurnEndedArgs() { EventActor = _activePlayer });
            }

            SwitchActivePlayer();
            StartNewTurn();
        }

        /// <summary>
        /// Any player other than Player1 counts in the Player2 entry.
        /// </summary>
        private void IncreasePlayedTurnCount(ActorType player)
        {
            int playedTurnCountIndex = player == ActorType.Player1 ? 0 : 1;
            _playedTurnCount[playedTurnCountIndex]++;
        }

        public int GetPlayedTurnCount(ActorType player)
        {
            int playedTurnCountIndex = player == ActorType.Player1 ? 0 : 1;
            return _playedTurnCount[playedTurnCountIndex];
        }

        public void SwitchActivePlayer()
        {
            _activePlayer = GameTools.GetOtherPlayer(_activePlayer);
        }

        /// <summary>
        /// On the server, activates the Ai for local solo games and autonomous tutorials
        /// when it is the Ai's turn or when mulligan commands are awaited.
        /// </summary>
        private void CheckAiActivation()
        {
            if (_owner == ActorType.Server)
            {
                if (Menu.IsSoloGameInLocal() || Menu.IsTutorialGameWithAutonomousAi())
                {
                    if ( IsActivePlayer(Menu.GetAiPlayer()) || IsWaitingForMulliganCommands())
                    {
                        Menu.ActivateAi();
                    }
                }
            }
        }

        /// <summary>
        /// On the server, readiness is reset from _waitFor and the turn duration chosen from the
        /// player's activity last turn: 90000 ms shown as 30 if they acted, otherwise 10000 ms
        /// shown as 10.
        /// </summary>
        private void StartNewTurn()
        {
            if (_owner == ActorType.Server)
            {
                _readyPlayer[0] = !_waitFor[0];
                _readyPlayer[1] = !_waitFor[1];

                if (GetActivePlayerActivityStatus())
                {
                    _activePlayerTurnDurationInMilliseconds = 90000;
                    _activePlayerDisplayedTurnDuration = 30;
                }
                else
                {
                    _activePlayerTurnDurationInMilliseconds = 10000;
                    _activePlayerDisplayedTurnDuration = 10;
                }
            }

            // Runs after the active player has switched, so the round number grows only when the
            // start player's turn begins.
            UpdateTurnNumber();

            // True for both players' first turns, because the second player's first turn still has
            // _turn equal to 1.
            bool firstTurn = _turn == 1;

            // The active character is reoriented, then both characters and both zones run their
            // hooks, active player first.
            _board.ReorientCharacter(_activePlayer);
            Character character = GetAssociatedCharacter(_activePlayer);
            character.OnTurnStart(firstTurn, _temporary);

            ActorType otherPlayer = GameTools.GetOtherPlayer(_activePlayer);
            Character character2 = GetAssociatedCharacter(otherPlayer);
            character2.OnOpponentTurnStart();

            GameZone gameZone = GetAssociatedGameZone(_activePlayer);
            gameZone.OnTurnStart();

            GameZone gameZone2 = GetAssociatedGameZone(otherPlayer);
            gameZone2.OnOpponentTurnStart();

            _hasActivePlayerPerfomedAggression = false;
            
            OnPlayerTurnBegan(new PlayerTurnBeganArgs() { EventActor = _activePlayer });

            // Any awaited player holds the game in WaitingForPlayersToBeReady until readiness
            // arrives; otherwise play starts at once, and either transition resets the state
            // timer.
            if(_waitFor[0] || _waitFor[1])
            {
                ChangeCurrentState(GameState.WaitingForPlayersToBeReady);
            }
            else
            {
                ChangeCurrentState(GameState.GameStarted);
            }
        }

        /// <summary>
        /// With Player1 starting: Player1's first turn sets 1, Player2's turn keeps 1, Player1's
        /// second turn sets 2.
        /// </summary>
        private void UpdateTurnNumber()
        {
            if (_activePlayer == _startPlayer)
            {
                _turn++;
            }
        }

        /// <summary>
        /// Counts individual turns: with _turn at 2, it is 3 while the start player is active and 4
        /// while the other player is.
        /// </summary>
        public int GetTotalTurnCount()
        {
            int totalTurnCount = _turn * 2;

            if (_activePlayer == _startPlayer)
            {
                totalTurnCount--;
            }

            return totalTurnCount;
        }

        /// <summary>
        /// The zones receive the same generator object, so draws and server choices share one
        /// sequence.
        /// </summary>
        public void InitializeRandom(int seedNumber)
        {
            _seed = seedNumber;
            _rng = new Random(seedNumber);
            foreach (GameZone gameZone in _gameZones)
            {
                gameZone.Random = _rng;
            }
        }

        /// <summary>
        /// The server of a local solo or tutorial game initializes the AI; client-side sessions of
        /// multiplayer games and Player1 in solo games create a data gatherer; every call
        /// subscribes to mission completions.
        /// </summary>
        public virtual void OnGameStart()
        {
            SpamTheLogOfInnocentPeople(GetType() + " OnGameStart");
            if (Menu.IsSoloGameInLocal() || Menu.IsTutorialGame())
            {
                if (_owner == ActorType.Server)
                {
                    Menu.InitializeAi();
                }
            }

            if ((Menu.IsMultiplayerGame() && _owner != ActorType.Server) || (Menu.IsSoloGame() && _owner == ActorType.Player1))
            {
                _dataGatherer = new ClientGameDataGatherer(_nodeSession, this, _owner);
            }

            _nodeSession.MissionCompleted += MissionCompleteHandler;
        }

        #region Recursive game events

        public bool IsFuryUnleashable(ActorType player)
        {
            GameZone gameZone = GetAssociatedGameZone(player);
            return gameZone.IsFuryUnleashable();
        }

        /// <summary>
        /// A free fury skips the unleashable check and the discard; the FuryUnleashed event is
        /// raised on every owner, the rest only on the server.
        /// </summary>
        private void UnleashFury(ActorType player, bool freeFury)
        {
            GameZone gameZone = GetAssociatedGameZone(player);

            if (!gameZone.IsFuryUnleashable() && !freeFury)
            {
                return;
            }

            Card fury = GetAssociatedFury(player);

            OnFuryUnleashed(new FuryUnleashedArgs() { EventActor = player, Fury = fury });

            if (_owner != ActorType.Server)
            {
                return;
            }

            if (!freeFury)
            {
                gameZone.DiscardWeakestCard(CardMoveCause.FuryUnleashed);
            }

            // The fury briefly enters the board so its actions are observed, receives its own
            // CardPlayed event to resolve, then leaves and is unobserved again.
            if (fury != null)
            {
                fury.ResetInternalFlags();
                OnCardEnteredBoard(new CardPlayedArgs() { Card = fury, EventActor = player});
                fury.OnGameEvent(new CardPlayedArgs(){Card = fury, EventActor = player, GameSession = this});
                OnCardRemovedFromBoard(new CardRemovedFromBoardArgs() { Card = fury, EventActor = player });
            }
        }

        private void OnFuryGameplayAction(UnleashFuryGameplayAction action)
        {
            UnleashFury(action.TargetActor, true);
        }

        /// <summary>
        /// Resolves one attack: checks reach for weapons, computes flags and damage, raises
        /// AttackStarted on every owner, and on the server applies the hit, pushback and any
        /// follow-up action.
        /// </summary>
        private void OnAttackGameplayAction(AttackGameplayAction action)
        {
            int value = action.Value;

            // Attacking anyone but the active player counts as aggression, which prevents the
            // automatic guard at end of turn.
            if (action.TargetActor != _activePlayer)
            {
                _hasActivePlayerPerfomedAggression = true;
            }

            ActorType attackedCharacter = action.TargetActor;
            // The attacker is always the player opposite the target, whoever owns the action.
            ActorType attackingCharacter = GameTools.GetOtherPlayer(attackedCharacter);

            // A weapon attack without a weapon, or with no target reachable from the attacker's
            // position, stops silently before any event.
            if (action.EmitterType == AttackEmitterType.Weapon)
            {
                Card weapon = GetWeapon(attackingCharacter);
                if (weapon == null)
                {
                    return;
                }
                int range = ComputeCurrentWeaponRangeWithAllModificators(attackingCharacter);

                if (!_board.HasCharacterAReachableTargetFrom(attackingCharacter, GetCharacterPosition(attackingCharacter), range))
                {
                    return;
                }
            }

            _currentAttackFlags = AnalyzeAttackType(attackingCharacter, action.TargetActor);

            value = ApplyDamageModifiers(action.TargetActor, value, action.CardType, DamageType.CombatDamage, _currentAttackFlags);

            ForwardSimpleGameActionToClients(action);
            OnAttackStarted(new AttackStartedArgs() { EventActor = attackingCharacter, Attacked = attackedCharacter, AttackFlags = _currentAttackFlags, SourceCardId = action.CardId});

            if (_owner != ActorType.Server)
            {
                return;
            }

            // For weapon attacks the action's own value is discarded in favour of the weapon's
            // attack value read at this point.
            if (action.EmitterType == AttackEmitterType.Weapon)
            {
                // Compute the updated value of the attack
                Card weapon = GetWeapon(attackingCharacter);
                if (weapon == null)
                {
                    return;
                }
                value = weapon.GetAttackValue();
                value = ApplyDamageModifiers(action.TargetActor, value, action.CardType, DamageType.CombatDamage, _currentAttackFlags);
            }

            // The same command object is sent twice: first as the start of the hit sequence, then
            // with AttackInfo changed to mark its end.
            var hitInfos = new HitInfos() { CharacterHit = action.TargetActor, Damage = value, DamageType = DamageType.CombatDamage, VisualDamageType = action.VisualDamageType, DamageSource = action.OwnerPlayer, AttackFlags = _currentAttackFlags, IgnoreGuard = action.IgnoreGuard, CardId = action.CardId};
            var command = new NotifyAttackInfoCommand()
                              {
                                  Sender = ActorType.Server,
                                  Receiver = ActorType.AllPlayers,
                                  ActualTargetPlayer = action.TargetActor,
                                  AttackInfo = AttackInfo.HitSequenceStarted,
                                  HitInfos = hitInfos
                              };
            NetworkGateway.Send(command);

            Character charac = GetAssociatedCharacter(action.TargetActor);
            charac.Hit(hitInfos);

            // A surviving target is pushed back one step unless the attacker cancels pushback or
            // the target is immune, and is then reoriented.
            if (!charac.IsDead)
            {
                Character attackerCharacter = GetAssociatedCharacter(attackingCharacter);
                bool cancelPushback = attackerCharacter.HasSpecialSkill(SpecialSkill.CancelPushback) || charac.HasSpecialSkill(SpecialSkill.ImmuneToPushback);
                if (!cancelPushback)
                {
                    PushbackCharacter(action.TargetActor);
                }

                _board.ReorientCharacter(action.TargetActor);
            }

            command.AttackInfo = AttackInfo.HitSequenceEnded;
            NetworkGateway.Send(command);
            OnAttackEnded(new AttackEndedArgs() { EventActor = attackingCharacter, Attacked = attackedCharacter, AttackFlags = _currentAttackFlags, SourceCardId = action.CardId});
            _currentAttackFlags = AttackFlags.None;

            // A follow-up action runs only while the game is not finished; it is built from its
            // holder, retargeted by owner, tied to the source card when it is a stat modifier, and
            // launched like any card action.
            if (!IsGameFinished() && _owner == ActorType.Server )
            {
                if (action.HasAdditionalActionAfterAttack)
                {
                    GameplayAction holder = GameplayActionHolderFactory.GetAction(action.AdditionalAction.Type);
                    holder.RegisterOwnerPlayer(action.OwnerPlayer);
                    holder.ResolveInfos(action.AdditionalAction);
                    holder.ChangeTargetsBasedOnOwner(action.OwnerPlayer);
                    StatModifierAction statAction = holder as StatModifierAction;
                    if (statAction != null)
                    {
                        statAction.RegisterCardId(action.CardId);
                    }
                    OnActionLaunched(holder);
                }
            }
        }

        /// <summary>
        /// Heals by the evaluated value and forwards the action.
        /// </summary>
        private void OnHealGameplayAction(HealGameplayAction action)
        {
            Character character = GetAssociatedCharacter(action.TargetActor);
            int value = EvaluateActionValue(action);
            character.Heal(value);

            ForwardSimpleGameActionToClients(action);
        }

        private void OnModifyCardGameplayAction(ModifyCardGameplayAction action)
        {
            GameZone gameZone = GetAssociatedGameZone(action.TargetActor);
            // AddCardAbility needs no value, so evaluation is skipped for it.
            int value = 0;
            if (action.ModificationType != CardModificationType.AddCardAbility)
            {
                value = EvaluateActionValue(action);
            }

            switch (action.ModificationType)
            {
                case CardModificationType.AddCardAbility:
                    Card cardInSlot = gameZone.GetCardInSlot(action.SlotType);
                    if (cardInSlot != null)
                    {
                        cardInSlot.AddBypassingCardAbility(action.CardAbilities);

                        // On clients an equipment card played this turn runs OnCardBeingPlayed
                        // again after gaining the ability.
                        if (_owner != ActorType.Server && cardInSlot.PlayedTurn == _turn)
                        {
                            if (cardInSlot.IsEquipment)
                            {
                                cardInSlot.OnCardBeingPlayed();
                            }
                        }
                    }
                    break;
                case CardModificationType.SetWeaponValue:
                    Card weapon = gameZone.GetCardInSlot(SlotType.Weapon);
                    if (weapon != null)
                    {
                        // Weapon modifiers applied to this weapon are removed before forcing the
                        // new attack or range, then WeaponModified reports the resulting values.
                        Character character = GetAssociatedCharacter(action.TargetActor);
                        character.RemoveWeaponModifiersAppliedOnCard(weapon);

                        switch (action.ModifiedAttribute)
                        {
                            case AttributeType.WeaponAttackValue:
                                weapon.ForceWeaponAttack(value);
                                break;
                            case AttributeType.WeaponRangeValue:
                                weapon.ForceWeaponRange(value);
                                break;
                        }
                        OnWeaponModified(new WeaponModifiedArgs() { EventActor = action.TargetActor, Weapon = weapon, NewAttackValue = weapon.GetAttackValue(), NewRangeValue = weapon.GetAttackRange() });
                    }
                    break;
                case CardModificationType.ModifyFading:
                    gameZone.ModifyFading(action.SlotType, value);
                    break;
                case CardModificationType.ModifyDurability:
                    gameZone.ModifyDurability(action.SlotType, value);
                    break;
                // The same value is applied to both fading and durability.
                case CardModificationType.ModifyFadingAndDurability:
                    gameZone.ModifyFading(action.SlotType, value);
                    gameZone.ModifyDurability(action.SlotType, value);
                    break;
            }

            ForwardSimpleGameActionToClients(action);
        }

        /// <summary>
        /// Searches the zones in order and returns the first match, or null when no board holds
        /// that id.
        /// </summary>
        public Card FindCardOnBoard(int cardId)
        {
            Card foundCard = null;

            foreach (GameZone gameZone in _gameZones)
            {
                foundCard = gameZone.GetCardOnBoard(cardId);

                if (foundCard != null)
                {
                    break;
                }
            }

            return foundCard;
        }

        /// <summary>
        /// Returns the zone whose board holds the card's session id, or null.
        /// </summary>
        private GameZone FindGameZoneHoldingThisCard(Card card)
        {
            foreach (GameZone gameZone in _gameZones)
            {
                if (gameZone.GetCardOnBoard(card.SessionId) != null)
                {
                    return gameZone;
                }
            }

            return null;
        }

        public Card GetWeapon(ActorType player)
        {
            return GetEquipedCard(player, CardType.Weapon);
        }

        public Card GetStance(ActorType player)
        {
            return GetEquipedCard(player, CardType.Stance);
        }

        public Card GetItem(ActorType player)
        {
            return GetEquipedCard(player, CardType.Item);
        }

        /// <summary>
        /// Non-equipment card types return null without looking at the zone.
        /// </summary>
        public Card GetEquipedCard(ActorType player, CardType cardType)
        {
            if (!GameTools.IsEquipementCardType(cardType))
            {
                return null;
            }
            GameZone gameZone = GetAssociatedGameZone(player);
            Card card = gameZone.GetEquipedCardOfType(cardType);
            return card;
        }

        public bool IsCardCurrentlyActivable(Card card)
        {
            return GetCardActivationStatus(card) == CardActivationStatus.Activable;
        }

        /// <summary>
        /// A null card has no activation type; otherwise the card's own status comes first, and an
        /// attack card is out of range when the weapon range is less than the distance. For example
        /// range 2 at distance 3 gives OutOfRange.
        /// </summary>
        public CardActivationStatus GetCardActivationStatus(Card card)
        {
            if (card == null)
            {
                return CardActivationStatus.DoesNotHaveActivationType;
            }

            CardActivationStatus activationStatus = card.IsCurrentlyActivable(this);
            if (activationStatus != CardActivationStatus.Activable)
            {
                return activationStatus;
            }

            if (card.HasAnAttackAction())
            {
                int range = ComputeCurrentWeaponRangeWithAllModificators(card.OwnerPlayer);

                if (range < _board.ComputeDistanceBetweenCharacters())
                {
                    return CardActivationStatus.OutOfRange;
                }
            }

            return CardActivationStatus.Activable;
        }


        /// <summary>
        /// Returns true if it's an equippable card which fumbles on equip
        /// </summary>
        /// <param name="logicCard"></param>
        /// <returns></returns>
        public bool WillCardFumbleOnEquip(Card logicCard)
        {
            return logicCard.WillFumbleOnEquip(this);
        }

        /// <summary>
        /// Returns the equipped weapon's attack range, or 0 without a weapon.
        /// </summary>
        private int ComputeCurrentWeaponRangeWithAllModificators(ActorType player)
        {
            Card weapon = GetWeapon(player);
            if (weapon == null)
            {
                return 0;
            }

            int range = weapon.GetAttackRange();

            return range;
        }

        /// <summary>
        /// Activable cards are active when they can be activated now; other cards are active unless
        /// they fade and have no fading left.
        /// </summary>
        public bool IsCardActive(Card card)
        {
            bool isActive;
            if (card.HasAnActivableType)
            {
                isActive = IsCardCurrentlyActivable(card);
            }
            else
            {
                isActive = !card.IsFadingCard() || card.GetCurrentFading() > 0;
            }
            return isActive;
        }

        /// <summary>
        /// True when the slot matching the card holds a card whose mana cost is less than or equal
        /// to this card's; for example 3 equipped against 4 gives true, and an empty or missing
        /// slot gives false.
        /// </summary>
        public bool IsCardWeakerThanCurrentlyEquipedOfSameType(Card card)
        {
            GameZone gameZone = GetAssociatedGameZone(card.OwnerPlayer);
            Slot slot = gameZone.GetSlotMatchingCard(card);

            if (slot == null || slot.Card == null)
            {
                return false;
            }

            return slot.Card.CardInfo.ManaCost <= card.CardInfo.ManaCost;
        }
        #endregion
        #endregion
        #endregion
        #region Common internal methods

        /// <summary>
        /// Both servers and clients can call this but invoke it only when you're sure about what you're doing
        /// Note that this does not handle the battery level time delay between two turns
        /// </summary>
        protected void ChangeCurrentState(GameState newState)
        {
            // Every state change restarts the accumulated state time at zero.
            _currentGameState = newState;
            _currentStateAccumulatedTimeInMilliseconds = 0;
        }

        /// <summary>
        /// Server only; the command goes to the given receiver, followed by an idle notification to
        /// the same receiver.
        /// </summary>
        protected void SendInitiatedServerCommand(ServerGameCommand command, ActorType receiver)
        {
            if (_owner != ActorType.Server)
            {
                return;
            }

            command.Sender = ActorType.Server;
            command.Receiver = receiver;
            NetworkGateway.Send(command);

            var idleCommand = new NotifyIdleServerCommand()
                                {                                   
                                    Sender = ActorType.Server,
                                    Receiver = receiver,
                                    ActivePlayer = _activePlayer,
                                };
            NetworkGateway.Send(idleCommand);
        }

        private void OnStatModifierCreatedHandler(object sender, StatModifierCreatedArgs e)
        {
            // An AppliedOnCardId of -1 means the modifier is not tied to a card.
            if (e.Modifier.AppliedOnCardId == -1)
            {
                return;
            }

            Card card = FindCardOnBoard(e.Modifier.AppliedOnCardId);
            if (card != null)
            {
                // The modifier is attached to the card on board and WeaponModified reports the
                // recomputed attack and range.
                card.AddStatModifier(e.Modifier);
                OnWeaponModified(new WeaponModifiedArgs() { EventActor = card.OwnerPlayer, Weapon = card, NewAttackValue = card.GetAttackValue(), NewRangeValue = card.GetAttackRange() });
            }
        }

        private void OnStatModifierDestroyedHandler(object sender, StatModifierDestroyedArgs e)
        {
            if (e.Modifier.AppliedOnCardId == -1)
            {
                return;
            }

            Card card = FindCardOnBoard(e.Modifier.AppliedOnCardId);
            if (card != null)
            {
                card.RemoveStatModifier(e.Modifier);
                OnWeaponModified(new WeaponModifiedArgs() { EventActor = card.OwnerPlayer, Weapon = card, NewAttackValue = card.GetAttackValue(), NewRangeValue = card.GetAttackRange() });
            }
        }

        /// <summary>
        /// Only a server session that is not temporary turns a death into a loss for the dead
        /// character's player.
        /// </summary>
        private void CharacterDiedHandler(object sender, CharacterDiedArgs e)
        {
            if (Owner == ActorType.Server && !_temporary)
            {
                OnGameLost(this, new GameLostArgs() { EventActor = e.EventActor, Cause = GameLostCause.Death});
            }
        }

        public void FlagAsTemporarySession()
        {
            _temporary = true;
        }
        #endregion
        #region Game events handlers

        /// <summary>
        /// Handler for events
        /// </summary>
        /// <param name="args">Event data class</param>
        private void OnMulliganPerformed(MulliganPerformedArgs args)
        {
            EventHandler<MulliganPerformedArgs> handler = MulliganPerformed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Handler for events
        /// </summary>
        /// <param name="args">Event data class</param>
        private void OnAttackStarted(AttackStartedArgs args)
        {
            EventHandler<AttackStartedArgs> handler = AttackStarted;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Handler for events
        /// </summary>
        /// <param name="args">Event data class</param>
        private void OnAttackEnded(AttackEndedArgs args)
        {
            EventHandler<AttackEndedArgs> handler = AttackEnded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Handler for events
        /// </summary>
        /// <param name="args">Event data class</param>
        private void OnFuryUnleashed(FuryUnleashedArgs args)
        {
            EventHandler<FuryUnleashedArgs> handler = FuryUnleashed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Handler for events that allows UI to refresh or to trigger animations and visual cues
        /// </summary>
        /// <param name="args">Event data class</param>
        private void OnPlayerTurnBegan(PlayerTurnBeganArgs args)
        {
            EventHandler<PlayerTurnBeganArgs> handler = PlayerTurnBegan;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Handler for events that allows UI to refresh or to trigger animations and visual cues
        /// </summary>
        /// <param name="args">Event data class</param>
        private void OnPlayerTurnEnded(PlayerTurnEndedArgs args)
        {
            EventHandler<PlayerTurnEndedArgs> handler = PlayerTurnEnded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Handler for events that allows UI to refresh or to trigger animations and visual cues
        /// </summary>
        /// <param name="args">Event data class</param>
        private void OnGameStarted(GameStartedArgs args)
        {
            EventHandler<GameStartedArgs> handler = GameStarted;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Handler for events that allows UI to refresh or to trigger animations and visual cues
        /// </summary>
        /// <param name="args">Event data class</param>
        protected void OnGameEnded(GameEndedArgs args)
        {
            EventHandler<GameEndedArgs> handler = GameEnded;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #region Mission

        private void OnMissionCompleted(MissionCompletedArgs args)
        {
            EventHandler<MissionCompletedArgs> handler = MissionCompleted;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

        #region Cards Spells
        private void OnCardBurnEffectConsumed(CardBurnEffectConsumedArgs args)
        {
            EventHandler<CardBurnEffectConsumedArgs> handler = CardBurnEffectConsumed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void OnCardEffectTriggered(CardEffectTriggeredArgs args)
        {
            EventHandler <CardEffectTriggeredArgs> handler = CardEffectTriggered;
            if(handler != null)
            {
                handler(this, args);
            }
        }
        #endregion
        #region Weapon

        private void OnWeaponModified(WeaponModifiedArgs args)
        {
            EventHandler<WeaponModifiedArgs> handler = WeaponModified;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Prefixes the message with the game instance id when _giuid is greater than zero.
        /// </summary>
        private void SpamTheLogOfInnocentPeople(string msg)
        {
            if(_giuid > 0)
            {
                Logger.Log("[GameInstance #" + _giuid + "] " + msg);
            }
            else
            {
                Logger.Log(msg);
            }
        }

        /// <summary>
        /// Writes only when _owner is Invalid.
        /// </summary>
        private void InternalLog(string msg)
        {
            if(_owner == ActorType.Invalid)
            {
                UnityEngine.Debug.Log(msg);
            }
        }

        #region Furies

        private void InitializeFurys()
        {
            _furys = new Card[2];
        }


        /// <summary>
        /// Stops observing the actions of each fury card that exists; the array itself is kept.
        /// </summary>
        private void ClearFurys()
        {
            for (int i = 0; i < 2; i++ )
            {
                if(_furys[i] != null)
                {
                    UnobserveAllActionsOf(_furys[i]);
                }
            }
        }
        #endregion
    }
}
