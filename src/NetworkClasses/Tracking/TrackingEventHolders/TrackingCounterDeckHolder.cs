/*
 * Persisted record for a tracked deck: a Guid id, a creation time kept as an int through
 * NodeProfile.TicksToSeconds, and an edit count starting at 1. The private fields carry fsProperty
 * and SerializeField so both FullSerializer and Unity save them despite being private.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    [Serializable]
    public class TrackingCounterDeckHolder
    {
        [fsProperty]
        [SerializeField]
        private Guid _id;

        [fsProperty]
        [SerializeField]
        private int _creationDate;

        public int EditionNb;

        public TrackingCounterDeckHolder()
        {
            _id = Guid.Empty;
            _creationDate = NodeProfile.TicksToSeconds(DateTime.UtcNow.Ticks);
            EditionNb = 1;
        }

        public Guid Id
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

        public DateTime CreationDate
        {
            get
            {
                // new DateTime(ticks) has Kind Unspecified, even though the stored value came from
                // UtcNow.
                return new DateTime(NodeProfile.SecondsToTicks(_creationDate));
            }
        }
    }
}
