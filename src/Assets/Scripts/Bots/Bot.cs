/*
 * Drives a computer-controlled player: it builds candidate actions from a game session, scores
 * them and sends the resulting commands through the game session's network gateway. With a server
 * session it searches ahead by cloning that session, applying each candidate and a simulated end
 * of turn, and comparing scoring snapshots weighted by evaluation coefficients; without one it
 * picks a random candidate. Activate plays a whole turn in one call, while PlaySingleAction sends
 * one queued command per call after an optional simulated thinking delay. Initialize must run
 * before any decision so that owner and opponent are known.
 */
using System;
using Assets.Scripts.DataHolders;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public class Bot
    {
        /// <summary>
        /// Commands from one chosen action, waiting for PlaySingleAction to send them one per call;
        /// refilled only once empty.
        /// </summary>
        private List<GameCommand> _cachedCommands = new List<GameCommand>();
        /// <summary>
        /// How many of the bot's own actions GetBestAction chains in one search; ForceDepthMax can
        /// override the value stored in _depthMax.
        /// </summary>
        public const int DEFAULT_DEPTH_MAX = 3;
        public const int REDUCED_DEPTH_MAX = 2;
        private int _depthMax = DEFAULT_DEPTH_MAX;

        private GameSession _gameSession;
        public bool Active { get; private set; }

        /// <summary>
        /// When non-null, decisions come from a look-ahead search over clones of this session; when
        /// null the bot runs in local test mode and picks random actions.
        /// </summary>
        private GameSession _serverSession;
        private CharacterClassType _characterClass;
        /// <summary>
        /// Seeded from a fresh Guid hash; used only to draw thinking-delay lengths, while action
        /// choice uses the session's own Random.
        /// </summary>
        private System.Random _rng;
        protected ActorType _owner;
        protected ActorType _opponent;
        private bool _shouldIGoToContact;
        /// <summary>
        /// Start time and length in seconds of the current simulated thinking delay.
        /// </summary>
        private DateTime _thoughtStartTime;
        private int _thoughtDuration;
        /// <summary>
        /// True while a thinking delay is running; cleared after each sent command so the next
        /// command gets a new delay.
        /// </summary>
        private bool _awaken;
        /// <summary>
        /// True after a command other than EndTurnCommand was sent; it shortens the next delay
        /// within the same turn.
        /// </summary>
        private bool _hasPerformedAtLeastOneActionThisTurn = false;
        private bool _hasPerformedMulliganCommand = false;
        /// <summary>
        /// When set, PlaySingleAction waits out a simulated thinking delay before each command.
        /// </summary>
        protected bool _pleaseThink;
        /// <summary>
        /// Snapshot taken at the top level of a search; every leaf score in that search is measured
        /// against this start-of-turn state.
        /// </summary>
        private BotScoringData _beforeActionScoringData;

        /// <summary>
        /// Weights read by ComputeScore; set by SetDefaultEvaluationData and replaceable through
        /// ChangeEvaluationData.
        /// </summary>
        private BotEvaluationData _evaluationData;

        public Bot(GameSession gameSession, GameSession serverSession, bool easy)
        {
            // A game session is required because every command is sent through its NetworkGateway;
            // the server session may be null.
            if (gameSession == null) { throw new NullReferenceException("gameSession"); }
            _gameSession = gameSession;
            _serverSession = serverSession;
            _rng = new System.Random(Guid.NewGuid().GetHashCode());
            Active = false;

            _awaken = false;

            _hasPerformedAtLeastOneActionThisTurn = false;
            _hasPerformedMulliganCommand = false;

            _evaluationData = new BotEvaluationData();
            SetDefaultEvaluationData(easy);
        }

        /// <summary>
        /// Two presets. Hard weighs its own hit points at 5 and the opponent's at 10 and counts
        /// estimated incoming damage fully. Easy gives its own hit points weight 0 and estimated
        /// damage weight 0, so incoming damage does not change the score, and uses safety distance
        /// -1, which lowers the preferred distance by one in ComputeScore.
        /// </summary>
        private void SetDefaultEvaluationData(bool easy)
        {
            if (!easy)
            {
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.HitPoints, 5);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.OpponentHitPoints, 10);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.Distance, 1);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.Equipment, 2);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.OpponentCards, 4);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.RemainingMoves, 0.5f);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.EstimatedDamage, 1f);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.SafetyDistance, 0f);
            }
            else {
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.HitPoints, 0);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.OpponentHitPoints, 1);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.Distance, 1);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.Equipment, 2);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.OpponentCards, 4);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.RemainingMoves, 0.5f);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.EstimatedDamage, 0f);
                _evaluationData.SetCoefficient(BotEvaluationCoefficientType.SafetyDistance, -1f);
            }
        }

        /// <summary>
        /// Sends the select-fury command at once, using fury card index 0 of the chosen class; the
        /// sender is _owner, so Initialize should run first.
        /// </summary>
        public void SetCharacterClass(CharacterClassType characterClass)
        {
            _characterClass = characterClass;
            GameCommand command = GenerateSelectFuryCommand();
            _gameSession.NetworkGateway.Send(command);
        }

        public void ChangeEvaluationData(BotEvaluationData source)
        {
            // A null source keeps the current coefficients; otherwise the values are copied into
            // the existing object.
            if (source == null) { return; }
            _evaluationData.Copy(source);
        }
        /// <summary>
        /// No bounds check: a depth of 1 or less makes GetBestAction score every candidate as a
        /// leaf without recursing.
        /// </summary>
        public void ForceDepthMax(int depth)
        {
            _depthMax = depth;
        }

        /// <summary>
        /// Reads the owner from the game session and derives the opponent from it; all later
        /// queries and command senders depend on these two fields.
        /// </summary>
        public void Initialize()
        {
            _owner = _gameSession.Owner;
            _opponent = GameTools.GetOtherPlayer(_owner);
        }

        private void InitializeDecisionFlags()
        {
            DetermineMovementFlags();
        }

        private void DetermineMovementFlags()
        {
            _shouldIGoToContact = false;
        }

        public void Activate() {
            // Guards against re-entry while a turn is being played.
            if (Active) { return; }
            Active = true;
            // During mulligan only one action is sent, and Active is cleared at once rather than
            // entering the turn loop.
            if (_serverSession.IsWaitingForMulliganCommands()) {
                BotAction action = GenerateBotAction();
                if (action != null) {
                    IEnumerable<GameCommand> commands = action.GenerateCommands();
                    SendCommands(commands);
                }
                Active = false;
            }else
            PlayTurn();
        }
        /// <summary>
        /// Plays a whole turn synchronously. Each loop picks one action and sends its commands, and
        /// stops after an action that will end the turn or once the game is finished. The counter
        /// reaches 21 on the 21st pass; that action is replaced by a skip-turn, so at most 20
        /// chosen actions are sent before the turn is forced to end.
        /// </summary>
        private void PlayTurn() {
            int safetyCounter = 0;
            bool continueThinking = true;
            InitializeDecisionFlags();
            while (continueThinking) {
                BotAction action = GenerateBotAction();
                // Decided before sending, so the action that ends the turn is still sent on the
                // last pass.
                continueThinking = !action.WillGenerateEndTurn();
                safetyCounter++;
                if (safetyCounter > 20) {
                    // This is to protect us against AI thinking too much (infinity loop, for instance)
                    Debug.Log("WARNING ! It seems we're stuck in the AI, forcing it to end");
                    continueThinking = false;
                    action = new SkipTurnBotAction();
                }
                IEnumerable<GameCommand> commands = action.GenerateCommands();
                SendCommands(commands);
                // Checks the local game session, not the server session, after the commands are
                // sent.
                if (_gameSession.IsGameFinished()) { continueThinking = false; }
            }
            Active = false;
        }

        /// <summary>
        /// In server mode the search starts at depth 0. During mulligan its result is returned
        /// as-is and may be null, which callers check. In local mode a random candidate is chosen.
        /// Any remaining null falls back first to spending leftover energy, then to skipping the
        /// turn.
        /// </summary>
        private BotAction GenerateBotAction() {
            BotAction action = null;
            if (_serverSession != null) {
                // In classical mode
                action = GetBestAction(_serverSession, 0);
                if (_serverSession.IsWaitingForMulliganCommands()) { return action; }
            }
            else {
                // In local test mode
                if (_gameSession.IsWaitingForMulliganCommands()) { return GenerateMulliganAction(); }
                // Get all the possible actions
                List<BotAction> possibleActions = GeneratePossibleActions(_gameSession).ToList();
                if (possibleActions.Count > 0) {
                    // Uses the session's Random rather than _rng, so the choice follows that
                    // session's random sequence.
                    action = possibleActions[_gameSession.Random.Next(possibleActions.Count)];
                }
            }
            if (action == null && _gameSession.GetCharacterCurrentEnergy(_owner) > 0) {
                action = TryToConsumeRemainingEnergy();
            }
            if (action == null) {
                // In this case we just skip our turn
                action = new SkipTurnBotAction();
            }
            return action;
        }

        /// <summary>
        /// Returns the play-card action with the highest positive value from
        /// EvaluatePlayCardToConsumeEnergy, or null when nothing is playable or no value is above
        /// 0. Because the comparison is &gt;=, ties go to the later action: values 2, 0, 2 select
        /// the third.
        /// </summary>
        private BotAction TryToConsumeRemainingEnergy() {
            BotAction action = null;
            IEnumerable<Card> playableCards = _gameSession.GetPlayableCards(_owner);
            if (!playableCards.Any())
            {
                return null;
            }
            List<BotAction> playCardActions = new List<BotAction>();
            // Only PlayCardBotAction instances are added here, so the cast below yields a non-null
            // action.
            GeneratePlayCardActions(_gameSession, playCardActions);
            for (var i = 0; i < playCardActions.Count; i++)
            {
                EvaluatePlayCardToConsumeEnergy(playCardActions[i] as PlayCardBotAction);
            }
            float max = 0;
            for (var i = 0; i < playCardActions.Count; i++)
            {
                BotAction possibleAction = playCardActions[i];
                if (possibleAction.Value >= max && possibleAction.Value > 0)
                {
                    action = possibleAction;
                    max = possibleAction.Value;
                }
            }
            return action;
        }

        /// <summary>
        /// Sets Value to the energy an action spends usefully. A colorless card is worth its mana
        /// cost unless it gives a one-turn weapon bonus, and a card of type Any is worth 0. For a
        /// slotted type, an empty slot gives the full cost and a slot card already triggered this
        /// turn gives 0. Otherwise the value is the cost difference: cost 4 replacing cost 3 gives
        /// 1, and cost 3 replacing cost 5 gives -2, which is never chosen.
        /// </summary>
        private void EvaluatePlayCardToConsumeEnergy(PlayCardBotAction playCardAction)
        {
            if (playCardAction == null) { return; }
            if (playCardAction.Card.CardType == CardType.Colorless) {
                // Colorless cards are often cards to generate or consume additional energy
                // Or a weapon buff for one turn (lure of death...). We don't want to play them to avoid infinity loops

                if (playCardAction.Card.DoesGiveOneTurnTemporaryWeaponBonus()) {
                    playCardAction.Value = 0;
                }else
                    playCardAction.Value = playCardAction.Card.ManaCost;
            } else if (playCardAction.Card.CardType == CardType.Any) {
                // We should not play AT ALL card with no type
                playCardAction.Value = 0;
            }
            else {
                // The equipped card is looked up by the new card's type, so the slot being
                // replaced is the one that matches that type.
                Card currentCardInSlot = _gameSession.GetEquipedCard(_owner, playCardAction.Card.CardType);
                if (currentCardInSlot == null) {
                    // We don't have (yet ?) any card in this slot, we can play this card without problem
                    playCardAction.Value = playCardAction.Card.ManaCost;
                }else if (currentCardInSlot.HasBeenTriggeredThisTurn) {
                    // I cannot replace this card since it has been activated this turn. 
                    playCardAction.Value = 0;
                }
                else {
                    // We're trying to optimize the value of the energy we're going to consume as much as possible
                    // We're replacing a card in a slot with a card.
                    playCardAction.Value = playCardAction.Card.ManaCost - currentCardInSlot.ManaCost;
                }
            }
        }

        /// <summary>
        /// Depth-first search over the bot's own actions. Each candidate runs on its own clone of
        /// the session. Below the depth limit, Value is the best follow-up's Value, and InnerValue
        /// scores the state reached by ending the turn straight after this candidate. At the limit,
        /// or for a skip, both hold the leaf score. The best candidate has the highest Value, then
        /// the highest InnerValue; on a full tie a skip-turn wins. For example, A(5,3) loses to
        /// Skip(5,3), and B(5,4) beats both.
        /// </summary>
        private BotAction GetBestAction(GameSession workServerSession, int currentDepth) {
            if (workServerSession.IsWaitingForMulliganCommands()) { return GenerateMulliganAction(); }
            // Called with 0, so the top level is 1: with a limit of 3, levels 1 and 2 recurse and
            // level-3 candidates are scored as leaves, chaining up to three actions.
            currentDepth++;
            if (currentDepth == 1) {
                // The baseline is taken once, so every leaf in this search is compared to the
                // state before the bot acted.
                _beforeActionScoringData = ComputeScoringData(workServerSession, false);
            }
            List<BotAction> possibleActions = GeneratePossibleActions(workServerSession).ToList();
            
            for (int i = 0; i < possibleActions.Count; i++) {
                BotAction currentAction = possibleActions[i];
                // Cloning keeps each candidate from altering the shared session or its sibling
                // candidates.
                GameSession workClientSession = (GameSession)workServerSession.Clone();
                workClientSession.FlagAsTemporarySession();
                ExecuteActionOnGivenSession(currentAction, workClientSession);
                if (currentDepth < _depthMax && !(currentAction is SkipTurnBotAction)) {
                    BotAction nextBestAction = GetBestAction(workClientSession, currentDepth);
                    currentAction.CopyNextBestAction(nextBestAction);
                    currentAction.Value = nextBestAction.Value;
                    if (!(nextBestAction is SkipTurnBotAction)) {
                        // Test what will happen during the opponent's turn
                        GameCommand endTurnCommand = GenerateEndTurnCommand();
                        endTurnCommand.Sender = _owner;
                        workClientSession.OnGameCommand(endTurnCommand);
                        BotScoringData afterNextTurnScoringData = ComputeScoringData(workClientSession, true);
                        currentAction.InnerValue = ComputeScore(_beforeActionScoringData, afterNextTurnScoringData, workClientSession);
                    }else
                        currentAction.InnerValue = currentAction.Value;
                }
                else {
                    // No point in going deeper, let's return the current action
                    if (!(currentAction is SkipTurnBotAction)) {
                        GameCommand endTurnCommand = GenerateEndTurnCommand();
                        endTurnCommand.Sender = _owner;
                        workClientSession.OnGameCommand(endTurnCommand);
                    }
                    BotScoringData afterActionScoringData = ComputeScoringData(workClientSession, true);
                    currentAction.Value = ComputeScore(_beforeActionScoringData, afterActionScoringData, workClientSession);
                    currentAction.InnerValue = currentAction.Value;
                }
            }
            // Index 0 always exists because GeneratePossibleActions adds the skip-turn action
            // first.
            BotAction bestAction = possibleActions[0];
            float max = bestAction.Value;
            float maxInner = bestAction.InnerValue;
            for (int i = 1; i < possibleActions.Count; i++)
            {
                BotAction possibleAction = possibleActions[i];
                if (possibleAction.Value > max || 
                    (possibleAction.Value == max && possibleAction.InnerValue > maxInner) ||
                    (possibleAction.Value == max && possibleAction.InnerValue == maxInner && possibleAction is SkipTurnBotAction)) {
                    bestAction = possibleAction;
                    max = possibleAction.Value;
                    maxInner = possibleAction.InnerValue;
                }
            }
            return bestAction;
        }

        /// <summary>
        /// Runs at most once per bot: after the first non-null result it returns null. An empty
        /// hand returns null without setting the flag, so a later call can still act. Every card
        /// costing more than 3 is rerolled: a hand costing 2, 4 and 5 rerolls the 4 and the 5. It
        /// reads the hand from _gameSession even when called during a search.
        /// </summary>
        private BotAction GenerateMulliganAction() {
            if (_hasPerformedMulliganCommand) { return null; }

            // In mulligan, reroll the cards over 3 mana
            List<Card> hand = _gameSession.GetHand(_owner).ToList();
            if (!hand.Any()) { return null; }
            _hasPerformedMulliganCommand = true;

            MulliganBotAction action = new MulliganBotAction();
            IEnumerable<int> idToReroll = hand.Where(card => (card.CardInfo.ManaCost > 3)).Select(card => card.SessionId);
            foreach (int id in idToReroll) {
                action.AddCard(id);
            }
            return action;
        }

        /// <summary>
        /// The order matters for ties in GetBestAction: a later candidate with equal Value and
        /// InnerValue replaces an earlier one only if it is a skip-turn.
        /// </summary>
        private IEnumerable<BotAction> GeneratePossibleActions(GameSession session) {
            List<BotAction> possibleActions = new List<BotAction>();

            GenerateSkipTurnAction(session, possibleActions);
            GeneratePlayCardActions(session, possibleActions);
            GenerateMoveActions(session, possibleActions);
            GenerateFuryActions(session, possibleActions);
            GeneratePayAbilityActions(session, possibleActions);
            GenerateMoveAndUseWeaponActions(session, possibleActions);
            return possibleActions;
        }

        private void GeneratePlayCardActions(GameSession session, List<BotAction> possibleActions) {
            List<Card> playableCards = session.GetPlayableCards(_owner).ToList();
            for (int i = 0; i < playableCards.Count; i++) {
                Card card = playableCards[i];
                PlayCardBotAction action = new PlayCardBotAction {Card = card};
                AddPossibleAction(session, action, possibleActions);
            }
        }

        /// <summary>
        /// True when the weapon is out of range but the remaining moves cover the gap: distance 5,
        /// range 1 and 4 moves gives 4 &lt; 4 false, so the result is true.
        /// </summary>
        private bool HasOutOfRangeWeaponAndReachableTarget(GameSession session) {
            Card weapon = session.GetWeapon(_owner);
            if (weapon == null) { return false; }
            CardActivationStatus status = session.GetCardActivationStatus(weapon);
            bool result = status == CardActivationStatus.OutOfRange && !(session.GetCharacterRemainingMoves(_owner) < session.GetDistanceBetweenPlayers() - weapon.GetAttackRange());
            return result;
        }

        /// <summary>
        /// Keeps the reachable spots that are within weapon range of the opponent and returns the
        /// one nearest the bot. OrderBy is stable, so ties keep their reachable-list order. Returns
        /// -1 when no spot qualifies.
        /// </summary>
        private int DetermineClosestAttackSpot(GameSession session, int weaponRange, IEnumerable<int> reachablesByMove) {
            IEnumerable<int> attackableSpots = reachablesByMove.Where(
                                    spot => session.GetDistanceToPlayer(_opponent, spot) <= weaponRange);
            IOrderedEnumerable<int> orderedAttackableSpots = attackableSpots.OrderBy(spot => session.GetDistanceToPlayer(_owner, spot));
            return !orderedAttackableSpots.Any() ? -1 : orderedAttackableSpots.First();
        }

        private void GenerateMoveActions(GameSession session, List<BotAction> possibleActions)
        {
            // Check reachable positions
            int movementPoints = session.GetCharacterRemainingMoves(_owner);
            // No moves left or no reachable position produces no move candidates.
            if (movementPoints <= 0) { return; }
            List<int> reachablePositions = session.GetReachablePositionsWithMoveAction(_owner).ToList();
            if (reachablePositions.Count <= 0) { return; }

            for (int i = 0; i < reachablePositions.Count; i++) {
                int position = reachablePositions[i];
                MoveBotAction action = new MoveBotAction {Destination = position};
                AddPossibleAction(session, action, possibleActions);
            }
        }

        private void GenerateFuryActions(GameSession session, List<BotAction> possibleActions) {
            if (session.IsFuryUnleashable(_owner)) {
                LaunchFuryBotAction action = new LaunchFuryBotAction();
                AddPossibleAction(session, action, possibleActions);
            }
        }

        private void GeneratePayAbilityActions(GameSession session, List<BotAction> possibleActions) {
            List<Card> cards = session.GetCurrentlyActivableCards(_owner).ToList();
            for (int i = 0; i < cards.Count; i++) {
                Card card = cards[i];
                PayAbilityBotAction action = new PayAbilityBotAction {Card = card};
                AddPossibleAction(session, action, possibleActions);
            }
        }

        /// <summary>
        /// Adds a combined move-and-attack only when the weapon is out of range and some reachable
        /// spot brings the opponent within range; every other status adds nothing.
        /// </summary>
        private void GenerateMoveAndUseWeaponActions(GameSession session, List<BotAction> possibleActions) {
            Card weapon = session.GetWeapon(_owner);
            if (weapon == null) { return; }
            CardActivationStatus status = session.GetCardActivationStatus(weapon);
            if (status == CardActivationStatus.Activable) { return; }
            if (status == CardActivationStatus.OutOfRange) {
                IEnumerable<int> reachablesByMove = session.GetReachablePositionsWithMoveAction(_owner);
                int optimalPosition = DetermineClosestAttackSpot(session, weapon.GetAttackRange(), reachablesByMove);
                if (optimalPosition != -1) {
                    MoveAndUseWeaponBotAction action = new MoveAndUseWeaponBotAction {Destination = optimalPosition, WeaponCardId = weapon.SessionId};
                    AddPossibleAction(session, action, possibleActions);
                }
            }
        }

        private void GenerateSkipTurnAction(GameSession session, List<BotAction> possibleActions) {
            SkipTurnBotAction action = new SkipTurnBotAction();
            AddPossibleAction(session, action, possibleActions);
        }

        /// <summary>
        /// Each candidate takes the Random of the session it was generated from, which is a clone
        /// below the top level, and the bot's owner.
        /// </summary>
        private void AddPossibleAction(GameSession session, BotAction action, List<BotAction> possibleActions) {
            action.Random = session.Random;
            action.Owner = _owner;
            possibleActions.Add(action);
        }

        private void SendCommand(GameCommand command) {
            // Every sent command is stamped with the owner, including commands from forced
            // actions.
            command.Sender = _owner;
            _gameSession.NetworkGateway.Send(command);
        }

        private void SendCommands(IEnumerable<GameCommand> commands) {
            foreach (GameCommand command in commands) {
                SendCommand(command);
            }
        }

        /// <summary>
        /// Applies the commands straight to the given session, bypassing the network. If any
        /// resolution drew a random result, the action is flagged with GenerateRandom.
        /// </summary>
        private void ExecuteActionOnGivenSession(BotAction action, GameSession session) {
            List<GameCommand> commands = action.GenerateCommands().ToList();
            for (int i = 0; i < commands.Count; i++) {
                GameCommand command = commands[i];
                command.Sender = _owner;
                session.OnGameCommand(command);
                if (session.RandomResultInLastResolution) {
                    action.GenerateRandom = true;
                }
            }
        }

        /// <summary>
        /// Meant to be called repeatedly. With _pleaseThink set, the first call only starts a delay
        /// and returns, and later calls return until the delay has passed. After that, each call
        /// sends one queued command, refilling the queue from a new decision when it is empty.
        /// </summary>
        public void PlaySingleAction()
        {
            // Simulate random time it takes to think
            if (_pleaseThink)
            {
                if (!_awaken)
                {
                    _awaken = true;
                    _thoughtStartTime = DateTime.Now;
                    int minDuration;
                    int maxDuration;
                    // The mulligan delay is 7 + rng.Next(18), so 7 to 24 seconds.
                    if (_serverSession != null && _serverSession.IsWaitingForMulliganCommands()) {
                        // Time for thinking the mulligan
                        minDuration = 7;
                        maxDuration = 25;
                    }else {
                        // Time for playing a basic action
                        minDuration = 0;
                        // The + binds tighter than ?:, so this is 5 after an earlier action, or 10
                        // + min(10, turn) for the first: on turn 3 the delay is 0 to 12 seconds.
                        maxDuration = _hasPerformedAtLeastOneActionThisTurn ? 5 : 10 + Math.Min(10, _gameSession.CurrentTurn);
                    }
                    _thoughtDuration = minDuration + _rng.Next(maxDuration - minDuration);
                    return;
                }
                DateTime now = DateTime.Now;
                TimeSpan span = now.Subtract(_thoughtStartTime);
                // TimeSpan.Seconds is the seconds component of the elapsed time; the delays set
                // above stay under 25 seconds.
                if (span.Seconds < _thoughtDuration) { return; }
            }
            if (_cachedCommands.Count == 0) {
                InitializeDecisionFlags();
                BotAction action = GenerateBotAction();
                if (action != null){
                    IEnumerable<GameCommand> commands = action.GenerateCommands();
                    _cachedCommands.AddRange(commands);
                }
                else {
                    // A null action, as in a mulligan already handled, queues a ready notification
                    // to the server instead.
                    _cachedCommands.Add(new NotifyClientIsReadyCommand {Sender = _owner, Receiver = ActorType.Server});
                }
            }
            
            GameCommand command = _cachedCommands.FirstOrDefault();
            if (command != null) {
                _cachedCommands.Remove(command);
                SendCommand(command);
                if (command is EndTurnCommand) {
                    // Ending the turn is followed at once by a ready notification to the server.
                    SendCommand(new NotifyClientIsReadyCommand { Sender = _owner, Receiver = ActorType.Server });
                }
                _awaken = false;
            }
            // Cleared after an end turn or an empty queue, so the next turn's first action gets
            // the longer delay.
            _hasPerformedAtLeastOneActionThisTurn = (command != null) && !(command is EndTurnCommand);
        }

        private GameCommand GenerateEndTurnCommand() {
            // The sender is left unset; callers assign it before use.
            EndTurnCommand command = new EndTurnCommand { Receiver = ActorType.Server };
            return command;
        }

        private GameCommand GenerateMulliganCommand() {
            IEnumerable<Card> hand = _gameSession.GetHand(_owner);
            // Same reroll rule as GenerateMulliganAction: cards costing more than 3.
            List<int> rerolledCards = hand.Where(
                                                card => card.CardInfo.ManaCost > 3)
                                            .Select(card => card.SessionId).ToList();
            MulliganCommand mulliganCommand = new MulliganCommand {Sender = _owner, Receiver = ActorType.Server, RerolledCardsId = rerolledCards};
            return mulliganCommand;
        }

        private GameCommand GenerateSelectFuryCommand()
        {
            SelectFuryCommand command = new SelectFuryCommand
            {
                Sender = _owner, Receiver = ActorType.Server,
                FuryCardIndex = Globals.CharacterClassesDatabase.GetCharacterClass(_characterClass).GetFuryCardIndex(0)
            };
            return command;
        }

        /// <summary>
        /// The Force methods skip the search and send one specific action's commands directly.
        /// </summary>
        public void ForceMoveCommand(int space)
        {
            MoveBotAction action = new MoveBotAction { Destination = space };
            IEnumerable<GameCommand> commands = action.GenerateCommands();
            SendCommands(commands);
        }

        public void ForceEndTurnCommand()
        {
            SkipTurnBotAction action = new SkipTurnBotAction();
            IEnumerable<GameCommand> commands = action.GenerateCommands();
            SendCommands(commands);
        }

        public void ForcePlayCardCommand(int indexInHand)
        {
            Card[] cards = _gameSession.GetHand(_owner).ToArray();
            // An index outside the current hand sends nothing.
            if (indexInHand < 0 || indexInHand >= cards.Count()) { return; }
            Card card = cards[indexInHand];
            PlayCardBotAction action = new PlayCardBotAction { Card = card };
            IEnumerable<GameCommand> commands = action.GenerateCommands();
            SendCommands(commands);
        }

        public void ForceActivateCardCommand(int cardId)
        {
            // Matches by DatabaseId among the currently activable cards only and takes the first
            // match; nothing is sent without one.
            Card[] cards = _gameSession.GetCurrentlyActivableCards(_owner).ToArray();
            Card card = null;
            for (int i = 0; i < cards.Length; i++) {
                if (cards[i].DatabaseId == cardId) {
                    card = cards[i];
                    break;
                }
            }
            if (card != null) {
                PayAbilityBotAction action = new PayAbilityBotAction { Card = card };
                IEnumerable<GameCommand> commands = action.GenerateCommands();
                SendCommands(commands);
            }
        }

        public void ForceUnleashFuryCommand()
        {
            LaunchFuryBotAction action = new LaunchFuryBotAction();
            IEnumerable<GameCommand> commands = action.GenerateCommands();
            SendCommands(commands);
        }

        /// <summary>
        /// Snapshot used by ComputeScore. Hit points count life plus armor for each side. With
        /// anticipatingNextTurn, the equipment values use next-turn weapon stats. The opponent's
        /// stance and slot cards set the turn-around and random-teleport flags read in
        /// ComputeScore.
        /// </summary>
        public BotScoringData ComputeScoringData(GameSession session, bool anticipatingNextTurn) {
            BotScoringData data = new BotScoringData {
                HitPoints = session.GetCharacterLife(_owner) + session.GetCharacterArmor(_owner),
                OpponentHitPoints = session.GetCharacterLife(_opponent) + session.GetCharacterArmor(_opponent),
                DistanceToOpponent = session.GetDistanceBetweenPlayers(),
                OpponentCards = session.GetHand(_opponent).Count(),
                WillHaveGuardEndOfTurn = session.IsCharacterGuardActivated(_owner),
                RemainingMoves = session.GetCharacterRemainingMoves(_owner),
                OpponentRemainingMoves = session.GetCharacterRemainingMoves(_opponent)
            };
            List<Slot> ourSlots = session.GetSlots(_owner).ToList();
            data.EquipmentValue = EvaluateEquipment(ourSlots, anticipatingNextTurn);
            List<Slot> opponentSlots = session.GetSlots(_opponent).ToList();
            data.OpponentEquipmentValue = EvaluateEquipment(opponentSlots, anticipatingNextTurn);

            Card opponentStance = session.GetStance(_opponent);
            if (opponentStance != null && opponentStance.CardInfo.DatabaseId == 229) {
                data.OpponentMayTriggerTurnAroundEffect = true;
            }
            data.OpponentMayTriggerRandomTeleportEffect = opponentSlots.Any(slot => slot.Card != null && slot.Card.CardInfo.HasRandomTeleportAtBeginningOfTurn());
            return data;
        }

        /// <summary>
        /// Sums EvaluateCard over the occupied slots; empty slots add nothing.
        /// </summary>
        private static float EvaluateEquipment(List<Slot> slots, bool anticipatingNextTurn) {
            float value = 0;
            for (int i = 0; i < slots.Count; i++) {
                Slot slot = slots[i];
                Card card = slot.Card;
                if (card == null) { continue; }
                value += EvaluateCard(card, anticipatingNextTurn);
            }
            return value;
        }

        /// <summary>
        /// A weapon is worth attack plus range, and other equipment half its mana cost. Frozen
        /// halves the value, Cursed subtracts 2, and the result is floored at 0. Example: attack 3,
        /// range 2, frozen and cursed gives 5, then 2.5, then 0.5.
        /// </summary>
        private static float EvaluateCard(Card card, bool anticipatingNextTurn) {
            if (card == null) { return 0; }
            float result = 0;
            if (card.IsWeapon) {
                int attackValue = anticipatingNextTurn ? card.GetAttackValueNextTurn() : card.GetAttackValue();
                int attackRange = anticipatingNextTurn ? card.GetAttackRangeNextTurn() : card.GetAttackRange();
                result = Math.Max(result, attackValue + attackRange);
            } else if (card.IsEquipment) {
                result = card.ManaCost / 2f;
            }

            if (card.HasStatus(CardStatus.Frozen)) {

                result = result / 2f;
            }
            if (card.HasStatus(CardStatus.Cursed)) {
                result -= 2;
            }
            return Math.Max(result, 0);
        }


        /// <summary>
        /// Estimates the damage the opponent could deal next turn from its weapon, energy, moves
        /// and whether the bot is guarded. Then it adds weighted before/after differences for the
        /// bot's hit points, both sides' equipment, distance to a preferred range, and the
        /// opponent's hit points, cards and moves. A win or a loss adds a large fixed amount.
        /// </summary>
        private float ComputeScore(BotScoringData beforeActionScoringData, BotScoringData afterActionScoringData, GameSession serverSession) {
            float hitPointsCoefficient = _evaluationData.GetCoefficient(BotEvaluationCoefficientType.HitPoints);
            float opponentHitPointsCoefficient = _evaluationData.GetCoefficient(BotEvaluationCoefficientType.OpponentHitPoints);
            float distanceCoefficient = _evaluationData.GetCoefficient(BotEvaluationCoefficientType.Distance);
            float equipmentCoefficient = _evaluationData.GetCoefficient(BotEvaluationCoefficientType.Equipment);
            float opponentCardsCoefficient = _evaluationData.GetCoefficient(BotEvaluationCoefficientType.OpponentCards);
            float remainingMovesCoeeficient = _evaluationData.GetCoefficient(BotEvaluationCoefficientType.RemainingMoves);
            float estimatedDamageCoefficient = _evaluationData.GetCoefficient(BotEvaluationCoefficientType.EstimatedDamage);
            int safetyDistance = (int)_evaluationData.GetCoefficient(BotEvaluationCoefficientType.SafetyDistance);

            int opponentDamage = 0;
            // -1 marks no weapon or a weapon whose status is neither OutOfRange nor Activable.
            int opponentAttackValue = -1;
            Card opponentWeapon = serverSession.GetWeapon(_opponent);
            if (opponentWeapon != null) {
                CardActivationStatus opponentWeaponActivationStatus = serverSession.GetCardActivationStatus(opponentWeapon);
                if (opponentWeaponActivationStatus == CardActivationStatus.OutOfRange || opponentWeaponActivationStatus == CardActivationStatus.Activable) {
                    opponentAttackValue = opponentWeapon.GetAttackValue();
                }
            }
            // Energy capped at 8, halved with integer division: 5 gives 2, and 12 gives 4.
            int estimatedEnergyDamage = Math.Min(serverSession.GetCharacterCurrentEnergy(_opponent), 8) / 2;
            int opponentMoves = serverSession.GetCharacterRemainingMoves(_opponent);
            int currentDistance = serverSession.GetDistanceBetweenPlayers();
            if (afterActionScoringData.OpponentMayTriggerRandomTeleportEffect) {
                // A possible random teleport is treated as 9 moves; with the clamp below, the
                // preferred distance then always becomes 8.
                opponentMoves = 9;
            }
            if (!afterActionScoringData.WillHaveGuardEndOfTurn) {
                // we're incoming this turn
                // estimate damage the best we can
                if (opponentAttackValue > 0 && opponentWeapon != null) {
                    // when given the full basic action distance, they will always hit if they don't move
                    // if we can't hit them, they will move and maybe we will take recurring damage
                    int opponentAttackRange = opponentWeapon.GetAttackRange();
                    // Example: distance 4 and range 1 gives 3. With 4 moves the opponent deals
                    // weapon plus energy damage, with 3 the larger of the two, and with 2 nothing.
                    int distanceWhenAttacking = (currentDistance - opponentAttackRange); // they will do move + attack on guaranteed melee (move then attack)
                    if (distanceWhenAttacking < opponentMoves) {
                        opponentDamage = opponentAttackValue + estimatedEnergyDamage;
                    }
                    else if (distanceWhenAttacking == opponentMoves) {
                        opponentDamage = Math.Max(opponentAttackValue, estimatedEnergyDamage);
                    }
                    else {
                        opponentDamage = 0;
                        // out of reach
                    }
                } else {
                    // Without a usable weapon only energy damage is counted, and only if the
                    // opponent can come within one space.
                    int distanceWhenMoving = (currentDistance - 1); // they will not melee attack, but may move in
                    if (distanceWhenMoving <= opponentMoves) {
                        opponentDamage = estimatedEnergyDamage;
                    }
                }
            } else {
                // guarded vs their attack
                int opponentReach = serverSession.GetBackstabingPosition(_owner);
                // When the backstab position is invalid and no turn-around is possible, the guard
                // is assumed to hold, and at most energy damage is counted.
                if (!Board.IsValidPosition(opponentReach) && !afterActionScoringData.OpponentMayTriggerTurnAroundEffect) {
                    // guard like a hero

                    // when opponent has a weapon, it's 0 damage dealt, but let's check if it could move and attack us
                    if (opponentAttackValue != -1) {
                        // Example: distance 3, not at the board limit, gives 3 - 1 + 1 = 3, so the
                        // opponent needs at least 3 moves.
                        int opponentWeaponRange = currentDistance - 1;
                        if (!serverSession.IsOnBoardLimit(_owner)) {
                            opponentWeaponRange += 1; // they could do a move before attacking since it's melee
                        }
                        if (opponentWeaponRange <= opponentMoves) {
                            opponentDamage = estimatedEnergyDamage;
                        }
                    }
                } else {
                    // can they hit us? ... if not, just lower the score if we're not backstabbing them
                    // with: either just moving or moving + attacking
                    int opponentReachWhenAttacking = currentDistance + 1; // they will attack, then move back. note the exhaustion
                    // A possible turn-around counts as reachable whatever the distance.
                    if (opponentReachWhenAttacking < opponentMoves || afterActionScoringData.OpponentMayTriggerTurnAroundEffect) {
                        // this would be bad
                        opponentDamage = estimatedEnergyDamage; // they can just move and punch us back, guaranteed
                        if (opponentAttackValue > 0) {
                            opponentDamage += opponentAttackValue;
                        }

                    } else if (opponentReachWhenAttacking == opponentMoves) {
                        opponentDamage = Math.Max(opponentAttackValue, estimatedEnergyDamage);
                        // could get hit or avoid hit
                    } else if (opponentAttackValue != -1) { // weapon - test for just moving closer
                        opponentReachWhenAttacking = currentDistance - 1;
                        if (!serverSession.IsOnBoardLimit(_owner)) {
                            opponentReachWhenAttacking += 1; // they could do a move before attacking since it's melee
                        }
                        if (opponentReachWhenAttacking <= opponentMoves) {
                            opponentDamage = estimatedEnergyDamage;
                        }
                    }
                }
            }
            float score = 0;
            // Example: 20 hit points before and after, 6 estimated damage, damage coefficient 1
            // and hit-point coefficient 5 gives (14 - 20) × 5 = -30.
            float estimatedDamageTaken = afterActionScoringData.HitPoints - (opponentDamage*estimatedDamageCoefficient);
            score += (estimatedDamageTaken - beforeActionScoringData.HitPoints)*hitPointsCoefficient; // score won't ever go up from more hitpoints due to guarding first
            score += (afterActionScoringData.EquipmentValue - beforeActionScoringData.EquipmentValue) * equipmentCoefficient;
            int distanceForScoringPurposes = 0;
            // Preferred distance is the opponent's weapon range (1 without a weapon) plus its
            // moves, plus 1 for a turn-around or minus 1 when guarded, plus the safety distance,
            // clamped to 1..8.
            int attackRange = opponentWeapon != null ? opponentWeapon.GetAttackRange() : 1;
            distanceForScoringPurposes = attackRange + opponentMoves;
            if (afterActionScoringData.OpponentMayTriggerTurnAroundEffect) {
                distanceForScoringPurposes += 1; // sneak attack
            } else if (afterActionScoringData.WillHaveGuardEndOfTurn) {
                distanceForScoringPurposes -= 1;
            }
            distanceForScoringPurposes += safetyDistance;
            if (distanceForScoringPurposes > 8) {
                distanceForScoringPurposes = 8;
            } else if (distanceForScoringPurposes < 1) {
                distanceForScoringPurposes = 1;
            }
            int lastDifference = Math.Abs(beforeActionScoringData.DistanceToOpponent - distanceForScoringPurposes);
            int currentDifference = Math.Abs(afterActionScoringData.DistanceToOpponent - distanceForScoringPurposes);
                        
            // Rewards moving toward the preferred distance: preferred 4, distance 6 before and 5
            // after gives (2 - 1) × the distance coefficient.
            score += (lastDifference - currentDifference) * distanceCoefficient;
            // Each term is positive when the opponent loses hit points, cards, equipment value or
            // remaining moves.
            score += (beforeActionScoringData.OpponentHitPoints - afterActionScoringData.OpponentHitPoints) * opponentHitPointsCoefficient;
            score += (beforeActionScoringData.OpponentCards - afterActionScoringData.OpponentCards) * opponentCardsCoefficient;
            score += (beforeActionScoringData.OpponentEquipmentValue - afterActionScoringData.OpponentEquipmentValue) * equipmentCoefficient;
            score += (beforeActionScoringData.OpponentRemainingMoves - afterActionScoringData.OpponentRemainingMoves) * remainingMovesCoeeficient;
            
            // Special cases where all is said and done
            if (afterActionScoringData.OpponentHitPoints <= 0 && afterActionScoringData.HitPoints > 0) {
                score += 1000;
            }
            if (afterActionScoringData.HitPoints <= 0 && afterActionScoringData.OpponentHitPoints > 0) {
                score -= 10000;
            }
            return score;
        }
    }
}
