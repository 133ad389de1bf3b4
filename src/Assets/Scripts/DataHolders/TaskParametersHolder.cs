/*
 * Serializable settings for a task, edited in the Unity inspector and stored through
 * FullSerializer. Several choices come as a pair of fields: a small selector enum nested here, and
 * a field holding a concrete player class, opponent class, card type or game mode. The record also
 * holds a value type with minimum and maximum, ordering settings, a fury card value and a nested
 * trigger. The class only stores these values; it does not check them against each other.
 */
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [System.Serializable]
    public class TaskParametersHolder
    {
        /// <summary>
        /// Selector for the card choice, stored in _cardType next to _requiredCardType.
        /// </summary>
        public enum TaskCardType
        {
            None, SpecifiedType, Random
        };

        /// <summary>
        /// Selector used twice, for the player and for the opponent, each next to its own
        /// CharacterClassType field.
        /// </summary>
        public enum TaskClassType
        {
            None, SpecifiedClass, Random, Random2
        };


        /// <summary>
        /// Selector for the game mode, stored next to _requiredGameMode.
        /// </summary>
        public enum TaskGameModeType
        {
            None, SpecifiedMode, Random
        };

        /// <summary>
        /// Chooses between a single value and a range, stored in _valueType next to _minValue and
        /// _maxValue.
        /// </summary>
        public enum TaskValueType
        {
            SingleValue, Range
        };

        // Task params
        [SerializeField]
        [fsProperty]
        private TaskType _taskType;
        [SerializeField]
        [fsProperty]
        private TaskGoalType _goalType;

        /// <summary>
        /// No initializer, so this and _opponentTaskClassType start on None, the first member.
        /// </summary>
        [SerializeField]
        [fsProperty]
        private TaskClassType _playerTaskClassType;
        [SerializeField]
        [fsProperty]
        private CharacterClassType _requiredPlayerType;
        /// <summary>
        /// Initialised explicitly to None, the first member, which is the same value it would get
        /// without an initializer.
        /// </summary>
        [SerializeField]
        [fsProperty]
        private TaskCardType _cardType = TaskCardType.None;
        [SerializeField]
        [fsProperty]
        private CardType _requiredCardType;
        [SerializeField]
        [fsProperty]
        private TaskClassType _opponentTaskClassType;
        [SerializeField]
        [fsProperty]
        private CharacterClassType _requiredOpponentType;

        /// <summary>
        /// The attributes are listed in a different order here than on the other fields; the order
        /// has no effect on either serializer.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private TaskGameModeType _gameModeType;
        [fsProperty]
        [SerializeField]
        private GameMode _requiredGameMode;
        [SerializeField]
        [fsProperty]
        private TaskValueType _valueType;
        /// <summary>
        /// Both bounds start at 0. Nothing here keeps _minValue at or below _maxValue, or sets
        /// _maxValue to match when _valueType is SingleValue.
        /// </summary>
        [SerializeField]
        [fsProperty]
        private int _minValue = 0;
        [SerializeField]
        [fsProperty]
        private int _maxValue = 0;
        /// <summary>
        /// Ordering setting with _taskOrderValue as its number; both start at the default values of
        /// their types.
        /// </summary>
        [SerializeField]
        [fsProperty]
        private TaskOrderType _taskOrderType;
        [SerializeField]
        [fsProperty]
        private int _taskOrderValue;

        [SerializeField]
        [fsProperty]
        private int _furyCardValue;

        /// <summary>
        /// Created at field initialisation, so SpecificTrigger is not null on a fresh instance
        /// unless it is later set to null.
        /// </summary>
        [SerializeField]
        [fsProperty]
        private TaskTriggerHolder _specificTrigger = new TaskTriggerHolder();

        public TaskType TaskType { get { return _taskType; } set { _taskType = value; } }
        public TaskGoalType GoalType { get { return _goalType; } set { _goalType = value; } }

        public TaskTriggerHolder SpecificTrigger { get { return _specificTrigger; } set { _specificTrigger = value; } }

        public TaskClassType PlayerTaskClassType { get { return _playerTaskClassType; } set { _playerTaskClassType = value; } }
        public CharacterClassType RequiredPlayerType { get { return _requiredPlayerType; } set { _requiredPlayerType = value; } }
        public TaskCardType CardType { get { return _cardType; } set { _cardType = value; } }
        public CardType RequiredCardType { get { return _requiredCardType; } set { _requiredCardType = value; } }

        public TaskClassType OpponentTaskClassType { get { return _opponentTaskClassType; } set { _opponentTaskClassType = value; } }
        public CharacterClassType RequiredOpponentType { get { return _requiredOpponentType; } set { _requiredOpponentType = value; } }

        public TaskGameModeType GameModeType { get { return _gameModeType; } set { _gameModeType = value; } }
        public GameMode RequiredGameMode { get { return _requiredGameMode; } set { _requiredGameMode = value; } }

        public TaskValueType ValueType { get { return _valueType; } set { _valueType = value; } }
        public int MinValue { get { return _minValue; } set { _minValue = value; } }
        public int MaxValue { get { return _maxValue; } set { _maxValue = value; } }
        public TaskOrderType OrderType { get { return _taskOrderType; } set { _taskOrderType = value; } }
        public int OrderValue { get { return _taskOrderValue; } set { _taskOrderValue = value; } }
        public int FuryCardValue { get { return _furyCardValue; } set { _furyCardValue = value; } }
    }
}
