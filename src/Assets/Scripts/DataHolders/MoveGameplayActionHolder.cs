/*
 * Serializable data record for a movement action. It holds the move and step types, the step
 * amount, a reference attribute and a teleport flag. It also detects one specific setup: a random
 * self-teleport.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class MoveGameplayActionHolder : GameplayActionHolder
    {
        [fsProperty]
        [SerializeField]
        private MoveType _moveType;

        [fsProperty]
        [SerializeField]
        private MoveStepType _stepType;

        [fsProperty]
        [SerializeField]
        private bool _teleport = false;

        /// <summary>
        /// Starts at 1, and _referenceAttribute starts on Moves.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private int _stepAmount = 1;

        [fsProperty]
        [SerializeField]
        private AttributeType _referenceAttribute = AttributeType.Moves;

        public MoveGameplayActionHolder()
        {
            Type = GameplayActionType.Move;
            ActionClass = typeof(MoveGameplayAction);
        }

        public MoveType MoveType { get { return _moveType; } set { _moveType = value; } }
        public MoveStepType StepType { get { return _stepType; } set { _stepType = value; } }
        public int StepAmount { get { return _stepAmount; } set { _stepAmount = value; } }
        public AttributeType ReferenceAttribute { get { return _referenceAttribute; } set { _referenceAttribute = value; } }
        public bool IsTeleport { get { return _teleport; } set { _teleport = value; } }

        /// <summary>
        /// True only when all three hold: teleport is on, the move type is RandomFreeSpace, and the
        /// target is the player's own side. It reads the base field _targetPlayer directly.
        /// </summary>
        public override bool IsRandomTeleport()
        {
            return _teleport && _moveType == MoveType.RandomFreeSpace && _targetPlayer == PlayerType.Player;
        }
    }
}
