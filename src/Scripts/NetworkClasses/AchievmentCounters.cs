/*
 * Groups achievement counters in a list, each pairing an AchievmentCounterType with its integer
 * Count; the list starts empty.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Achievments;

namespace Assets.Scripts.NetworkClasses
{
    public class AchievmentCounters
    {
        public List<AchievmentCounter> Counters = new List<AchievmentCounter>();
    }

    public class AchievmentCounter
    {
        public AchievmentCounterType Type;
        public int Count;
    }
}
