/*
 * A client session driven by a bot for one owner and one character class, with replay creation
 * switched off. On the initialize command it sends its deck choice, runs the base initialization
 * under a shared lock, gives the bot its class and reports ready; the bot is then initialized when
 * the game is ready and activated at each end of turn that leaves the owner active.
 */
using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;

#region Using Directives

#endregion

namespace Assets.Scripts
{
    public class TestClientGameSession : ClientGameSession
    {
        #region members

        private CharacterClassType _type;

        /// <summary>
        /// Used without null checks by the init, ready and end-turn handlers, so it must be
        /// assigned first.
        /// </summary>
        public Bot bot;

        /// <summary>
        /// Guid.Empty means the basic deck for _type is sent; any other value is sent as the deck
        /// id instead.
        /// </summary>
        public Guid ForceCustomDeckId;
        
        #endregion

        #region constructors

        public TestClientGameSession(int sessionId, ActorType owner, CharacterClassType type) : base(sessionId)
        {
            _owner = owner;
            _type = type;
            _ignoreReplayCreation = true;
        }
        #endregion

        #region methodsgame

        /// <summary>
        /// Static, so every instance shares this lock, and base initialization runs one session at
        /// a time.
        /// </summary>
        private static object _cccs = new object(); public void OverrideNetworkGateway(NetworkGateway networkGateway)
        {
            _networkGateway = networkGateway;
        }

        public override void OnEndTurn()
        {
            base.OnEndTurn();

            if (_activePlayer == _owner)
            {
                bot.Activate();
            }
        }

        protected override void OnInitializeCommand(InitializeGameCommand command)
        {
            _deckManager.SetSelectedAiDeck(_type);
            DeckHolder deck = _deckManager.GetDeck(_type, DeckType.Basic);

            var selectDeckCommand = new SelectDeckCommand()
            {
                Sender = _owner,
                Receiver = ActorType.Server,
                DeckId = ForceCustomDeckId == Guid.Empty ? deck.Id : ForceCustomDeckId
            };
            // The deck choice goes out before base initialization, and the ready notice only after
            // the bot has its class.
            _networkGateway.Send(selectDeckCommand);
                        lock (_cccs) { base.OnInitializeCommand(command); }

            bot.SetCharacterClass(_type);
                        var isReadyCommand = new NotifyClientIsReadyCommand()
            {
                Sender = _owner, Receiver = ActorType.Server
            };
            NetworkGateway.Send(isReadyCommand);
        }

        protected override void OnNotifyGameIsReadyCommand(NotifyGameIsReadyGameCommand command)
        {
            base.OnNotifyGameIsReadyCommand(command);
            bot.Initialize();
        }

        /// <summary>
        /// Does not call the base handler: it marks the game Finished, stores the results and
        /// raises the ended event itself.
        /// </summary>
        protected override void OnNotifyGameEndCommand(NotifyGameEndCommand command)
        {
            ChangeCurrentState(GameState.Finished);
            _gameResults = command.GameResultInfos;
            OnGameEnded(new GameEndedArgs() { GameResultInfos = _gameResults });
        }
        #endregion
    }
}
