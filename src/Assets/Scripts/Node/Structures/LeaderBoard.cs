/*
 * Carries a list of leaderboard entries as a NodeProfileEventArgs, passing 0 and two nulls to the
 * base constructor.
 */
using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
    public class LeaderBoard : NodeProfileEventArgs
    {
        private List<LeaderboardEntry> _entries;

        public LeaderBoard(List<LeaderboardEntry> entries) : base(0, null, null)
        {
            _entries = entries;
        }

        public List<LeaderboardEntry> Entries
        {
            get { return _entries; }
            set { _entries = value; }
        }
    }
}
