/*
 * One leaderboard row; position defaults to 0, username to empty and requester to false.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class LeaderboardEntry
    {
        public int rank;
        public int stars;
        public int position = 0;
        public string username = string.Empty;
        public bool requester = false;
    }
}
