/*
 * Goals a task can set, from Choose (0) to CompleteMission (19). Values follow declaration order,
 * so inserting a member renumbers every later one.
 */
namespace Assets.Scripts.DataHolders
{
    public enum TaskGoalType
    {
        Choose,
        SpecificTrigger,
        MoveOverSpaces,
        InflictHits,
        Backstab,
        CornerAttack,
        DistanceAttack,
        MeleeAtack,
        WinGame,
        PlayGame,
        PlayCards,
        UseCards,
        UseFury,
        FinishQuest,
        ReachCharacterLevel,
        CreateDeck,
        BuyCardPack,
        ConvertCard,
        CraftCard,
        CompleteMission
    }
}
