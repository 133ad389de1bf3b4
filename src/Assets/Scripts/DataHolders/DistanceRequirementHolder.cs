/*
 * Serializable data record for a launch requirement on distance. It holds a minimum and a maximum
 * distance and how the maximum is measured, and is tagged as RequirementType.Distance.
 */
using Assets.Scripts.LaunchRequirements;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class DistanceRequirementHolder : LaunchRequirementHolder
    {
        /// <summary>
        /// The bounds default to 1 and 9, so a new requirement spans that window until it is
        /// edited.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private int _mininumDistance = 1;

        [fsProperty]
        [SerializeField]
        private int _maxinumDistance = 9;

        /// <summary>
        /// No initializer, so it starts at the first member of DistanceType.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private DistanceType _maxDistanceType;

        public DistanceRequirementHolder()
        {
            Type = RequirementType.Distance;
            RequirementClass = typeof(DistanceRequirement);
        }

        public int MininumDistance { get { return _mininumDistance; } set { _mininumDistance = value; } }
        public int MaxinumDistance { get { return _maxinumDistance; } set { _maxinumDistance = value; } }
        public DistanceType MaxDistanceType { get { return _maxDistanceType; } set { _maxDistanceType = value; } }
    }
}
