/*
 * Arenas. Statue, Jungle and Legacy are 0 to 2, ActiveCount is 3, and Colosseum is set equal to
 * it, so both hold 3.
 */
namespace Assets.Scripts
{
    public enum EArena
    {
        Statue,
        Jungle,
        Legacy,

        ActiveCount,

        Colosseum = ActiveCount
    }
}
