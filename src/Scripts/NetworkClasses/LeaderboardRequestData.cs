/*
 * Bundles a token and a profile id for a leaderboard request; both are fixed at construction and
 * read-only outside the class.
 */
namespace Assets.Scripts.NetworkClasses
{
    class LeaderboardRequestData
    {
        public LeaderboardRequestData(string token, string profileId)
        {
            this.token = token;
            this.profileId = profileId;
        }
        public string token { get; private set; }
        public string profileId { get; private set; }
    }
}
