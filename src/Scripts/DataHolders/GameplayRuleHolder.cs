/*
 * Describes card rules as serializable data: a GameplayRuleHolder pairs a trigger holder with a
 * gameplay action, optional extra actions for random selection, a burn flag and a launch
 * requirement. Trigger holders form a hierarchy in which each subclass constructor stamps its
 * TriggerType tag and the runtime trigger class it stands for, and adds the fields that trigger
 * needs. Virtual predicates on the base classes return false and are overridden only in the
 * subclasses they describe, so callers can ask what a rule refers to, such as a riposte or poison
 * damage, without checking concrete types. GameplayActionHolder is the matching base for actions,
 * with shared value fields and its own set of predicates.
 */
using FullSerializer;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Triggers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    /// <summary>
    /// All the triggers in this file inherit form the TriggerHolder class, these
    /// contain all the information needed to create the trigger they represent
    /// at runtime.
    /// </summary>
    [Serializable]
    public class GameplayRuleHolder
    {
        /// <summary>
        /// The trigger, main action and launch requirement are declared as base types; the subclass
        /// assigned decides which trigger, action or requirement is meant.
        /// </summary>
        [fsProperty, SerializeField] private TriggerHolder _trigger;
        [fsProperty, SerializeField] private GameplayActionHolder _gameplayAction;
        /// <summary>
        /// When set, the additional actions are counted by RandomActionsCount alongside the main
        /// action.
        /// </summary>
        [fsProperty, SerializeField] private bool _randomAction;
        [fsProperty, SerializeField] private bool _burnEffect;
        [fsProperty, SerializeField] private LaunchRequirementHolder _launchRequirement;
        /// <summary>
        /// Starts empty rather than null so that RandomActionsCount can read its Count; a null
        /// assigned through AdditionalGameplayActions would make that read fail while RandomAction
        /// is set.
        /// </summary>
        [fsProperty, SerializeField] private List<GameplayActionHolder> _additionalGameplayActions = new List<GameplayActionHolder>();

        public GameplayRuleHolder()
        {
        }

        public TriggerHolder Trigger
        {
            get { return _trigger; }
            set { _trigger = value; }
        }

        public GameplayActionHolder GameplayAction
        {
            get { return _gameplayAction; }
            set { _gameplayAction = value; }
        }

        public bool RandomAction
        {
            get { return _randomAction; }
            set { _randomAction = value; }
        }

        public int RandomActionsCount
        {
            // One plus the number of additional actions when RandomAction is on, e.g. two
            // additional actions give 3; otherwise 1, however many are listed.
            get { return RandomAction ? 1 + _additionalGameplayActions.Count : 1; }
        }

        public List<GameplayActionHolder> AdditionalGameplayActions
        {
            get { return _additionalGameplayActions; }
            set { _additionalGameplayActions = value; }
        }

        public bool BurnEffect
        {
            get { return _burnEffect; }
            set { _burnEffect = value; }
        }

        public LaunchRequirementHolder LaunchRequirement
        {
            get { return _launchRequirement; }
            set { _launchRequirement = value; }
        }
    }

    #region TRIGGERS

    /// <summary>
    /// Base class for all triggers.
    /// </summary>
    [Serializable]
    public class TriggerHolder
    {
        /// <summary>
        /// A tag kept alongside TriggerClass; each subclass constructor sets the member matching
        /// itself, e.g. GuardTriggerHolder sets Guard.
        /// </summary>
        public enum TriggerType
        {
            Choose,
            Armor,
            Attack,
            CardAbility,
            DamagedPlayer,
            Equip,
            Guard,
            MovedCard,
            MovedPlayer,
            PlayedCard,
            Trap,
            TurnEvent,
            UnleashedFury,
            UnlockedEnergy
        }

        /// <summary>
        /// Carries no serialization attribute, so it is not stored with the other fields; subclass
        /// constructors assign it.
        /// </summary>
        private Type _triggerClass;

        [fsProperty, SerializeField]
        private TriggerType _type;

        /// <summary>
        /// Protected so that TurnEventTriggerHolder can write it directly, past the setter that
        /// refuses changes for that type.
        /// </summary>
        [fsProperty, SerializeField]
        protected bool _duringPlayerTurn;

        public TriggerHolder()
        {
        }

        public Type TriggerClass
        {
            get { return _triggerClass; }
            set { _triggerClass = value; }
        }

        public TriggerType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public bool DuringPlayerTurn
        {
            get { return _duringPlayerTurn; }
            set
            {
                // Writes are ignored on turn-event triggers, which keeps their value at what their
                // constructor set.
                if (!(this is TurnEventTriggerHolder))
                {
                    _duringPlayerTurn = value;
                }
            }
        }

        /// <summary>
        /// This predicate and the ones below default to false; only the subclasses they concern
        /// override them, each answering from its own fields.
        /// </summary>
        public virtual bool IsAttack()
        {
            return false;
        }

        public virtual bool IsHit()
        {
            return false;
        }

        public virtual bool IsRiposte()
        {
            return false;
        }

        public virtual bool IsBackstab()
        {
            return false;
        }

        public virtual bool IsCorneredOpponent()
        {
            return false;
        }

        public virtual bool IsGuard()
        {
            return false;
        }

        public virtual bool IsBeginningOfTurn()
        {
            return false;
        }

        /// <summary>
        /// Overridden by DamagedPlayerTriggerHolder for poison damage; false for every other
        /// trigger type here.
        /// </summary>
        public virtual bool HasCharacterStatusReference(CharacterStatus status)
        {
            return false;
        }
    }

    /// <summary>
    /// Base class for all launch requirements.
    /// </summary>
    [Serializable]
    public class LaunchRequirementHolder
    {
        /// <summary>
        /// Like TriggerClass, this is not marked for serialization; it holds the runtime
        /// requirement type.
        /// </summary>
        private Type _requirementClass;

        [fsProperty, SerializeField]
        private RequirementType _type;

        public LaunchRequirementHolder()
        {
        }

        public Type RequirementClass
        {
            get { return _requirementClass; }
            set { _requirementClass = value; }
        }

        public RequirementType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Defaults to false so requirements that reference no character status need no override.
        /// </summary>
        public virtual bool HasCharacterStatusRequirement(CharacterStatus status)
        {
            return false;
        }
    }

    /// <summary>
    /// Represents a trigger for playing an equip card.
    /// </summary>
    [Serializable]
    public class EquipTriggerHolder : TriggerHolder
    {
        /// <summary>
        /// Equip triggers need no fields beyond the base, so the constructor only stamps the tag
        /// and the runtime class.
        /// </summary>
        public EquipTriggerHolder()
        {
            Type = TriggerType.Equip;
            TriggerClass = typeof(EquipTrigger);
        }
    }

    /// <summary>
    /// Represents a trigger for playing a card with a certain ability.
    /// </summary>
    [Serializable]
    public class CardAbilityTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private CardAbilityType _abilityType;

        public CardAbilityTriggerHolder()
        {
            Type = TriggerType.CardAbility;
            TriggerClass = typeof(CardAbilityTrigger);
        }

        public CardAbilityType AbilityType
        {
            get { return _abilityType; }
            set { _abilityType = value; }
        }
    }

    /// <summary>
    /// Allows to trigger an effect linked with the activation of a trap.
    /// </summary>
    [Serializable]
    public class TrapTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private TrapActivationType _activationType;

        public TrapTriggerHolder()
        {
            // Goes through the DuringPlayerTurn setter, which accepts it because this is not a
            // turn-event trigger; the field would already be false by default.
            DuringPlayerTurn = false;
            Type = TriggerType.Trap;
            TriggerClass = typeof(TrapTrigger);
        }

        public TrapActivationType ActivationType
        {
            get { return _activationType; }
            set { _activationType = value; }
        }
    }

    /// <summary>
    /// Represents a trigger meant to be used as a launch requirement for cards who
    /// benefit from having unlocked the energy of a player.
    /// </summary>
    [Serializable]
    public class UnlockedEnergyTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private PlayerType _player;

        public UnlockedEnergyTriggerHolder()
        {
            Type = TriggerType.UnlockedEnergy;
            TriggerClass = typeof(UnlockedEnergyTrigger);
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }
    }

    /// <summary>
    /// Meant to be used as a launch requirement for visceral attacks.
    /// </summary>
    [Serializable]
    public class UnleashedFuryTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private PlayerType _player;

        public UnleashedFuryTriggerHolder()
        {
            Type = TriggerType.UnleashedFury;
            TriggerClass = typeof(UnleashedFuryTrigger);
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }
    }

    /// <summary>
    /// Represents a trigger linked to putting a player on guard or removing him of that status.
    /// </summary>
    [Serializable]
    public class GuardTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private PlayerType _player;

        [fsProperty, SerializeField]
        private GuardChangeType _changeType;

        public GuardTriggerHolder()
        {
            Type = TriggerType.Guard;
            TriggerClass = typeof(GuardTrigger);
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public GuardChangeType ChangeType
        {
            get { return _changeType; }
            set { _changeType = value; }
        }

        /// <summary>
        /// Any guard trigger counts, whichever player or change type it names.
        /// </summary>
        public override bool IsGuard()
        {
            return true;
        }
    }

    /// <summary>
    /// Represents a trigger linked to putting armor on a player or removing some of it.
    /// </summary>
    [Serializable]
    public class ArmorTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private PlayerType _player;

        [fsProperty, SerializeField]
        private AmountUpdateType _changeType;

        public ArmorTriggerHolder()
        {
            Type = TriggerType.Armor;
            TriggerClass = typeof(ArmorTrigger);
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public AmountUpdateType ChangeType
        {
            get { return _changeType; }
            set { _changeType = value; }
        }
    }

    /// <summary>
    /// Represents a trigger linked to the beginning or the end of a player turn.
    /// </summary>
    [Serializable]
    public class TurnEventTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private PlayerType _player;

        [fsProperty, SerializeField]
        private TurnEventType _turnEventType;

        public TurnEventTriggerHolder()
        {
            // Written to the field directly because the DuringPlayerTurn setter ignores this type,
            // which leaves the value fixed at false.
            _duringPlayerTurn = false;
            Type = TriggerType.TurnEvent;
            TriggerClass = typeof(TurnEventTrigger);
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public TurnEventType TurnEventType
        {
            get { return _turnEventType; }
            set { _turnEventType = value; }
        }

        public override bool IsBeginningOfTurn()
        {
            // True only for the beginning of the PlayerType.Player side's turn; any other player
            // value or a turn-end event gives false.
            return (_player == PlayerType.Player) && (_turnEventType == TurnEventType.Begin);
        }
    }

    /// <summary>
    /// Represents a trigger linked to playing a card from hand.
    /// </summary>
    [Serializable]
    public class PlayedCardTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private PlayerType _player;
        [fsProperty, SerializeField]
        private CardType _playedCardType;
        [fsProperty, SerializeField]
        private bool _isEquipCard;
        [fsProperty, SerializeField]
        private CardAbilities _cardAbility;

        public PlayedCardTriggerHolder()
        {
            Type = TriggerType.PlayedCard;
            TriggerClass = typeof(PlayedCardTrigger);
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public CardType PlayedCardType
        {
            get { return _playedCardType; }
            set { _playedCardType = value; }
        }

        public bool IsEquipCard
        {
            get { return _isEquipCard; }
            set { _isEquipCard = value; }
        }

        public CardAbilities CardAbility
        {
            get { return _cardAbility; }
            set { _cardAbility = value; }
        }
    }

    /// <summary>
    /// Represents a trigger linked to a card event.
    /// </summary>
    [Serializable]
    public class MovedCardTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private PlayerType _player;

        [fsProperty, SerializeField]
        private CardEventType _event;

        [fsProperty, SerializeField]
        private CardType _cardType;

        [fsProperty, SerializeField]
        private bool _onlyCycledByFuryLaunch;

        public MovedCardTriggerHolder()
        {
            Type = TriggerType.MovedCard;
            TriggerClass = typeof(MovedCardTrigger);
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public CardEventType Event
        {
            get { return _event; }
            set { _event = value; }
        }

        public CardType CardType
        {
            get { return _cardType; }
            set { _cardType = value; }
        }

        public bool OnlyCycledByFuryLaunch
        {
            get { return _onlyCycledByFuryLaunch; }
            set { _onlyCycledByFuryLaunch = value; }
        }
    }

    /// <summary>
    /// Represents a trigger linked to hitting a player.
    /// </summary>
    [Serializable]
    public class DamagedPlayerTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private bool _onlyByThisCard;

        [fsProperty, SerializeField]
        private PlayerType _player;

        [fsProperty, SerializeField]
        private int _minimumDamage;

        [fsProperty, SerializeField]
        private DamageType _damageType;

        [fsProperty, SerializeField]
        private PlayerType _damager;

        public DamagedPlayerTriggerHolder()
        {
            Type = TriggerType.DamagedPlayer;
            TriggerClass = typeof(DamagedPlayerTrigger);
        }

        public bool OnlyByThisCard
        {
            get { return _onlyByThisCard; }
            set { _onlyByThisCard = value; }
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public int MinimumDamage
        {
            get { return _minimumDamage; }
            set { _minimumDamage = value; }
        }

        public DamageType DamageType
        {
            get { return _damageType; }
            set { _damageType = value; }
        }

        public PlayerType Damager
        {
            get { return _damager; }
            set { _damager = value; }
        }

        public override bool HasCharacterStatusReference(CharacterStatus status)
        {
            // Refers to poisoning only when the status asked about is Poisoned and this trigger
            // watches poison damage; any other status or damage type gives false.
            return status == CharacterStatus.Poisoned && DamageType == DamageType.Poison;
        }

        public override bool IsHit()
        {
            // Counts as a hit when the damaged side is the opponent, whatever damage type, minimum
            // or damager is set.
            return Player == PlayerType.Opponent;
        }
    }

    /// <summary>
    /// Represents a trigger linked to a move made one of the players.
    /// </summary>
    [Serializable]
    public class AttackTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private bool _onlyByThisCard;

        [fsProperty, SerializeField]
        private PlayerType _player;

        [fsProperty, SerializeField]
        private TimeReference _timeReference;

        [fsProperty, SerializeField]
        private AttackType _attackType;

        public AttackTriggerHolder()
        {
            Type = TriggerType.Attack;
            TriggerClass = typeof(AttackTrigger);
        }

        public bool OnlyByThisCard
        {
            get { return _onlyByThisCard; }
            set { _onlyByThisCard = value; }
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public TimeReference TimeReference
        {
            get { return _timeReference; }
            set { _timeReference = value; }
        }

        public AttackType AttackType
        {
            get { return _attackType; }
            set { _attackType = value; }
        }

        public override bool IsAttack()
        {
            // Any attack by the PlayerType.Player side counts, whatever its type or timing.
            return _player == PlayerType.Player;
        }

        public override bool IsRiposte()
        {
            // A riposte is an opponent's front attack matched after it happens; any other timing
            // or attack type gives false.
            return _player == PlayerType.Opponent && _attackType == AttackType.Front && _timeReference == TimeReference.After;
        }

        /// <summary>
        /// The backstab and cornered checks need the PlayerType.Player side and ignore
        /// TimeReference.
        /// </summary>
        public override bool IsBackstab()
        {
            return _player == PlayerType.Player && _attackType == AttackType.Backstab;
        }

        public override bool IsCorneredOpponent()
        {
            return _player == PlayerType.Player && _attackType == AttackType.Cornered;
        }
    }

    /// <summary>
    /// Represents a trigger linked to a player moving.
    /// </summary>
    [Serializable]
    public class MovedPlayerTriggerHolder : TriggerHolder
    {
        [fsProperty, SerializeField]
        private PlayerType _player;

        [fsProperty, SerializeField]
        private MoveCondition _moveCondition;

        public MovedPlayerTriggerHolder()
        {
            Type = TriggerType.MovedPlayer;
            TriggerClass = typeof(MovedPlayerTrigger);
        }

        public PlayerType Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public MoveCondition MoveCondition
        {
            get { return _moveCondition; }
            set { _moveCondition = value; }
        }
    }

    #endregion TRIGGERS

    #region GAMEPLAY_ACTION

    /// <summary>
    /// Base class for all gameplay actions.
    /// </summary>
    [Serializable]
    public class GameplayActionHolder
    {
        /// <summary>
        /// Like the trigger class, this is not serialized; it holds the runtime action type.
        /// </summary>
        private Type _actionClass;
        [fsProperty, SerializeField] private GameplayActionType _type;
        [fsProperty, SerializeField] protected PlayerType _targetPlayer;
        [fsProperty, SerializeField] private ActionValueType _baseValueType;
        [fsProperty, SerializeField] private int _baseConstantValue;
        [fsProperty, SerializeField] private PlayerType _baseAttributeOwner;
        /// <summary>
        /// Starts as Moves, so an action that never sets it still references that attribute.
        /// </summary>
        [fsProperty, SerializeField] private AttributeType _baseReferenceAttributeType = AttributeType.Moves;

        public GameplayActionHolder()
        {
        }

        public GameplayActionType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Virtual so that subclasses can change the targeting; the base setter drops
        /// PlayerType.Any, so assigning Any here leaves the previous target in place.
        /// </summary>
        public virtual PlayerType TargetPlayer
        {
            get { return _targetPlayer; }
            set
            {
                if (value != PlayerType.Any)
                    _targetPlayer = value;
            }
        }

        public PlayerType BaseAttributeOwner
        {
            get { return _baseAttributeOwner; }
            set { _baseAttributeOwner = value; }
        }

        public ActionValueType BaseValueType
        {
            get { return _baseValueType; }
            set { _baseValueType = value; }
        }

        public int BaseConstantValue
        {
            get { return _baseConstantValue; }
            set { _baseConstantValue = value; }
        }

        public AttributeType BaseReferenceAttributeType
        {
            get { return _baseReferenceAttributeType; }
            set { _baseReferenceAttributeType = value; }
        }

        public Type ActionClass
        {
            get { return _actionClass; }
            set { _actionClass = value; }
        }

        /// <summary>
        /// Compares the six serialized fields only, with ActionClass left out, and other must be
        /// non-null. Because other.TargetPlayer is virtual, a subclass override of it takes part in
        /// the comparison, while this side reads the field.
        /// </summary>
        public virtual bool IsEqual(GameplayActionHolder other)
        {
            return other.Type == _type
                && other.TargetPlayer == _targetPlayer
                && other.BaseValueType == _baseValueType
                && other.BaseConstantValue == _baseConstantValue
                && other.BaseReferenceAttributeType == _baseReferenceAttributeType
                && other.BaseAttributeOwner == _baseAttributeOwner;
        }

        /// <summary>
        /// Like the trigger predicates, these default to false and let callers query an action
        /// without knowing its subclass.
        /// </summary>
        public virtual bool IsAttackActionWithAfterAttackAction()
        {
            return false;
        }

        public virtual bool IsRandomTeleport()
        {
            return false;
        }

        public virtual bool CanInflictCardStatus(CardStatus cardStatus)
        {
            return false;
        }

        public virtual bool CanGiveCardAbility(CardAbilities ability)
        {
            return false;
        }

        public virtual bool CanHeal()
        {
            return false;
        }

        public virtual bool IsReferencingCardStatus(CardStatus status)
        {
            return false;
        }

        public virtual bool IsReferencingCharacterStatus(CharacterStatus status)
        {
            return false;
        }

        public virtual bool IsReferencingBackstab()
        {
            return false;
        }
    }
    #endregion
}
