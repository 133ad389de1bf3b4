/*
 * Base EventArgs for mission events, holding the mission number that the started and completed
 * args inherit.
 */
using System;

namespace Assets.Scripts
{
    public class MissionEventArgs : EventArgs
    {
        public int MissionNumber { get; set; }
    }
}
