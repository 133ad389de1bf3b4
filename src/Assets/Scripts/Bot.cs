using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts
{
    public class BotEvaluationData
    {
        [FullSerializer.fsProperty]
        private float[] _coefficents = new float[CoefficientCount];

        public BotEvaluationData()
        {            
        }

        public float[] Coefficents
        {
            get { return this._coefficents; }
            set { this._coefficents = value; }
        }

        public void SetCoefficient(BotEvaluationCoefficientType coefType, float value)
        {
            this._coefficents[(int) coefType] = value;
        }

        public float GetCoefficient(BotEvaluationCoefficientType coefType)
        {
            return this._coefficents[(int)coefType];
        }

        public static int CoefficientCount { get { return Enum.GetNames(typeof(BotEvaluationCoefficientType)).Length; } }

        public void Copy(BotEvaluationData source)
        {
            for (var i = 0; i < source.Coefficents.Length; i++)
            {
                this.Coefficents[i] = source.Coefficents[i];
            }
        }

        public void Add(BotEvaluationData source)
        {
            for (var i = 0; i < source.Coefficents.Length; i++)
            {
                this.Coefficents[i] += source.Coefficents[i];
            }
        }

        public void DivideBy(int divider)
        {
            if (divider == 0)
                return;

            for (var i = 0; i < this.Coefficents.Length; i++)
            {
                this.Coefficents[i] /= divider;
            }
        }

        public string GetFormatedData()
        {
            var text = "[";

            for (var i = 0; i < this.Coefficents.Length; i++)
            {
                if (i != 0) text += " ";

                text += this.Coefficents[i];
            }

            text += "]";
            return text;
        }
    }

    public abstract class BotAction : ICloneable
    {
        protected Random _rng;
        protected ActorType _owner;
        protected float _value;

        protected float _innerValue;
        protected BotAction _nextBestAction;
        protected bool _generateRandom;

        protected BotAction()
        {
        }

        public IEnumerable<GameCommand> GenerateCommands()
        {
            var commands = this.GenerateCommandsInternal().ToList();
            return commands;
        }

        protected abstract IEnumerable<GameCommand> GenerateCommandsInternal();

        public abstract string ContentText { get; }

        public bool WillGenerateEndTurn()
        {
            return this is SkipTurnBotAction;
        }

        public Random Random
        {
            set { this._rng = value; }
        }

        public ActorType Owner
        {
            set { this._owner = value; }
        }

        public float Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        public float InnerValue
        {
            get { return this._innerValue; }
            set { this._innerValue = value; }
        }

        public BotAction NextBestAction
        {
            get { return this._nextBestAction; }
        }

        public bool GenerateRandom
        {
            get { return this._generateRandom; }
            set { this._generateRandom = value; }
        }

        public void CopyNextBestAction(BotAction nextBestAction)
        {
            this._nextBestAction = (BotAction) nextBestAction.Clone();
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public class MulliganBotAction : BotAction
    {
        private readonly List<int> _rerolledCardsId = new List<int>();

        public MulliganBotAction()
        {
        }

        public void AddCard(int cardId)
        {
            this._rerolledCardsId.Add(cardId);
        }

        protected override IEnumerable<GameCommand> GenerateCommandsInternal()
        {
            var commands = new List<GameCommand>();

            var mulliganCmd = new MulliganCommand
            {
                Receiver = ActorType.Server,
                TargetPlayerType = PlayerType.Player,
                RerolledCardsId = this._rerolledCardsId,
            };
            commands.Add(mulliganCmd);
            return commands;
        }

        public override string ContentText
        {
            get { return "Mulligan"; }
        }
    }

    public class PlayCardBotAction : BotAction
    {
        private Card _card;

        public PlayCardBotAction()
        {
        }

        public Card Card
        {
            get { return this._card; }
            set { this._card = value; }
        }

        protected override IEnumerable<GameCommand> GenerateCommandsInternal()
        {
            var commands = new List<GameCommand>();

            var playCardCmd = new PlayCardCommand
            {
                Receiver = ActorType.Server,
                TargetPlayerType = PlayerType.Player,
                CardId = this._card.SessionId
            };
            commands.Add(playCardCmd);
            return commands;
        }

        public override string ContentText
        {
            get
            {
                return "Play Card [#" + this.Card.CardInfo.DatabaseId + "]";
            }
        }
    }

    public class MoveBotAction : BotAction
    {
        private int _destination;

        public MoveBotAction()
        {
        }

        public int Destination
        {
            get { return this._destination; }
            set { this._destination = value; }
        }

        protected override IEnumerable<GameCommand> GenerateCommandsInternal()
        {
            var commands = new List<GameCommand>();
            var moveCmd = new MoveActionCommand
            {
                TargetPlayerType = PlayerType.Player,
                Position = this._destination,
                Receiver = ActorType.Server
            };
            commands.Add(moveCmd);
            return commands;
        }

        public override string ContentText
        {
            get
            {
                return "Move to " + this.Destination;
            }
        }
    }

    public class MoveAndUseWeaponBotAction : BotAction
    {
        public MoveAndUseWeaponBotAction()
        {
        }

        public int Destination { get; set; }
        public int WeaponCardId { get; set; }

        protected override IEnumerable<GameCommand> GenerateCommandsInternal()
        {
            var commands = new List<GameCommand>();
            var moveCmd = new MoveActionCommand
            {
                TargetPlayerType = PlayerType.Player,
                Position = this.Destination,
                Receiver = ActorType.Server
            };
            commands.Add(moveCmd);

            if (this.WeaponCardId != -1)
            {
                var weaponCmd = new PayAbilityCostCommand
                {
                    TargetPlayerType = PlayerType.Player,
                    Receiver = ActorType.Server,
                    CardId = this.WeaponCardId
                };

                commands.Add(weaponCmd);
            }
            return commands;
        }

        public override string ContentText
        {
            get
            {
                return "Move to " + this.Destination + " and use weapon";
            }
        }
    }

    public class LaunchFuryBotAction : BotAction
    {
        public LaunchFuryBotAction()
        {
        }

        protected override IEnumerable<GameCommand> GenerateCommandsInternal()
        {
            var commands = new List<GameCommand>();

            var furyCmd = new LaunchFuryCommand
            {
                TargetPlayerType = PlayerType.Player,
                Receiver = ActorType.Server,
            };
            commands.Add(furyCmd);
            return commands;
        }

        public override string ContentText
        {
            get { return "Fury"; }
        }
    }

    public class PayAbilityBotAction : BotAction
    {
        private Card _card;

        public PayAbilityBotAction()
        {
        }

        public Card Card
        {
            get { return this._card; }
            set { this._card = value; }
        }

        protected override IEnumerable<GameCommand> GenerateCommandsInternal()
        {
            var commands = new List<GameCommand>();

            var payCostCmd = new PayAbilityCostCommand
            {
                TargetPlayerType = PlayerType.Player,
                Receiver = ActorType.Server,
                CardId = this.Card.SessionId
            };
            commands.Add(payCostCmd);
            return commands;
        }

        public override string ContentText
        {
            get
            {
                return "Activate [#" + this.Card.CardInfo.DatabaseId + "]";
            }
        }
    }

    public class SkipTurnBotAction : BotAction
    {
        public SkipTurnBotAction()
        {
        }

        protected override IEnumerable<GameCommand> GenerateCommandsInternal()
        {
            var commands = new List<GameCommand>();

            var cmd = new EndTurnCommand();
            cmd.Receiver = ActorType.Server;
            commands.Add(cmd);
            return commands;
        }

        public override string ContentText
        {
            get
            {
                return "EndTurn";
            }
        }
    }

    public class BotScoringData
    {
        private int _hitPoints;
        private int _opponentHitPoints;
        private int _distanceToOpponent;
        private float _equipmentValue;
        private float _opponentEquipmentValue;
        private int _opponentCards;

        private bool _willHaveGuardEndOfTurn;

        private int _remainingMoves;
        private int _opponentRemainingMoves;

        private bool _opponentMayTriggerTurnAroundEffect;
        private bool _opponentMayTriggerRandomTeleportEffect;

        public BotScoringData()
        {
        }

        public int HitPoints
        {
            get { return this._hitPoints; }
            set { this._hitPoints = value; }
        }

        public int OpponentHitPoints
        {
            get { return this._opponentHitPoints; }
            set { this._opponentHitPoints = value; }
        }

        public int DistanceToOpponent
        {
            get { return this._distanceToOpponent; }
            set { this._distanceToOpponent = value; }
        }

        public float EquipmentValue
        {
            get { return this._equipmentValue; }
            set { this._equipmentValue = value; }
        }

        public float OpponentEquipmentValue
        {
            get { return this._opponentEquipmentValue; }
            set { this._opponentEquipmentValue = value; }
        }

        public int OpponentCards
        {
            get { return this._opponentCards; }
            set { this._opponentCards = value; }
        }

        public bool WillHaveGuardEndOfTurn
        {
            get { return this._willHaveGuardEndOfTurn; }
            set { this._willHaveGuardEndOfTurn = value; }
        }

        public int RemainingMoves
        {
            get { return this._remainingMoves; }
            set { this._remainingMoves = value; }
        }

        public int OpponentRemainingMoves
        {
            get { return this._opponentRemainingMoves; }
            set { this._opponentRemainingMoves = value; }
        }

        public bool OpponentMayTriggerTurnAroundEffect
        {
            get { return this._opponentMayTriggerTurnAroundEffect; }
            set { this._opponentMayTriggerTurnAroundEffect = value; }
        }

        public bool OpponentMayTriggerRandomTeleportEffect
        {
            get { return this._opponentMayTriggerRandomTeleportEffect; }
            set { this._opponentMayTriggerRandomTeleportEffect = value; }
        }
    }

    public class TestBot : Bot
    {
        public TestBot(GameSession gameSession, GameSession serverGameSession, bool think, bool easy)
            : base(gameSession, serverGameSession, easy)
        {
            this._owner = gameSession.Owner;
            this._opponent = GameTools.GetOtherPlayer(this._owner);

            this._pleaseThink = think;
        }
    }
}
