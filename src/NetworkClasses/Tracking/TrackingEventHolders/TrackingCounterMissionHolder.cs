/*
 * Persisted record for a tracked mission: an int id, 0 until set, and the time it was added, taken
 * from UtcNow at construction and kept as an int via NodeProfile.TicksToSeconds. DateAdded
 * rebuilds a DateTime from that int through NodeProfile.SecondsToTicks.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    [Serializable]
    public class TrackingCounterMissionHolder
    {
        [fsProperty]
        [SerializeField]
        private int _id;

        [fsProperty]
        [SerializeField]
        private int _dateAdded;

        public TrackingCounterMissionHolder()
        {
            _id = 0;
            _dateAdded = NodeProfile.TicksToSeconds(DateTime.UtcNow.Ticks);
        }

        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        public DateTime DateAdded
        {
            get
            {
                return new DateTime(NodeProfile.SecondsToTicks(_dateAdded));
            }
        }
    }
}
