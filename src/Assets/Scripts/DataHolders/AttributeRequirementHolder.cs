/*
 * Serializable data record for a launch requirement that checks one attribute of a chosen player.
 * It stores the player, the attribute and a pair of integer bounds. The constructor tags it as
 * RequirementType.Attribute and records the requirement class type it maps to.
 */
using Assets.Scripts.GameplayActions;
using Assets.Scripts.LaunchRequirements;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class AttributeRequirementHolder : LaunchRequirementHolder
    {
        [fsProperty]
        [SerializeField]
        private PlayerType _player;

        /// <summary>
        /// Starts on Moves, while _player has no initializer and takes the first member of
        /// PlayerType.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private AttributeType _attribute = AttributeType.Moves;

        /// <summary>
        /// Both bounds start at -1 rather than 0, so a bound set to 0 can be told apart from one
        /// left untouched.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private int _lessThan = -1;

        [fsProperty]
        [SerializeField]
        private int _moreThan = -1;

        public AttributeRequirementHolder()
        {
            Type = RequirementType.Attribute;
            RequirementClass = typeof(AttributeRequirement);
        }

        public PlayerType Player { get { return _player; } set { _player = value; } }
        public AttributeType Attribute { get { return _attribute; } set { _attribute = value; } }
        public int LessThan { get { return _lessThan; } set { _lessThan = value; } }
        public int MoreThan { get { return _moreThan; } set { _moreThan = value; } }
    }
}
