/*
 * Records rank, stars and position from a past season; NodeProfileSecuredData creates it with -1
 * in all three.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class PreviousSeasonData
    {
        public PreviousSeasonData(int rank, int stars, int position)
        {
            this.rank = rank;
            this.stars = stars;
            this.position = position;
        }
        public int rank;
        public int stars;
        public int position;
    }
}
