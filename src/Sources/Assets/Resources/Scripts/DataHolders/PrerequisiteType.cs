/*
 * What a prerequisite counts: completed missions, character level or total wins.
 */
namespace Assets.Scripts.DataHolders
{
    public enum PrerequisiteType
    {
        CompletedMissionsAmount,
        CharacterLevel,
        TotalWins
    }
}
