/*
 * Serializable data record for a launch requirement on the status of one player. It covers a
 * character status and a card status, each with its own negation flag, and a pair of guard flags.
 * It lets callers ask whether a given character status is involved.
 */
using Assets.Scripts.GameplayActions;
using Assets.Scripts.LaunchRequirements;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class StatusRequirementHolder : LaunchRequirementHolder
    {
        /// <summary>
        /// Starts on Opponent, whereas the attribute requirement's player takes the enum's first
        /// member.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private PlayerType _player = PlayerType.Opponent;

        /// <summary>
        /// Negation flag for the character status check; _isNotCardStatus does the same for
        /// _cardStatus.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private bool _isNotCharacterStatus;

        [fsProperty]
        [SerializeField]
        private Assets.Scripts.GameplayActions.CharacterStatus _characterStatus;

        /// <summary>
        /// Two separate flags rather than one tri-state value, so both can be false (guard ignored)
        /// or both set.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private bool _guardActivated;

        [fsProperty]
        [SerializeField]
        private bool _guardNotActivated;

        [fsProperty]
        [SerializeField]
        private bool _isNotCardStatus;

        [fsProperty]
        [SerializeField]
        private CardStatus _cardStatus;

        public StatusRequirementHolder()
        {
            Type = RequirementType.Status;
            RequirementClass = typeof(StatusRequirement);
        }

        public PlayerType Player { get { return _player; } set { _player = value; } }
        public bool IsNotCharacterStatus { get { return _isNotCharacterStatus; } set { _isNotCharacterStatus = value; } }
        public Assets.Scripts.GameplayActions.CharacterStatus CharacterStatus { get { return _characterStatus; } set { _characterStatus = value; } }
        public bool GuardActivated { get { return _guardActivated; } set { _guardActivated = value; } }
        public bool GuardNotActivated { get { return _guardNotActivated; } set { _guardNotActivated = value; } }
        public bool IsNotCardStatus { get { return _isNotCardStatus; } set { _isNotCardStatus = value; } }
        public CardStatus CardStatus { get { return _cardStatus; } set { _cardStatus = value; } }

        /// <summary>
        /// Compares _characterStatus only. The answer is the same whether IsNotCharacterStatus is
        /// set or not, and _player is not considered.
        /// </summary>
        public override bool HasCharacterStatusRequirement(Assets.Scripts.GameplayActions.CharacterStatus status)
        {
            return CharacterStatus == status;
        }
    }
}
