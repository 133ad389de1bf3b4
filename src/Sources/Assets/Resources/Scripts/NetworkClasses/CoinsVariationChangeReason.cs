/*
 * Why a coin balance changed, from PrimaryStoreTransaction (0) to CheatedProfileTask (8).
 * Inserting a member renumbers every later one.
 */
namespace Assets.Scripts.NetworkClasses
{
    public enum CoinsVariationChangeReason
    {
        PrimaryStoreTransaction,
        SecondaryStoreTransaction,
        MatchReward,
        LevelUpReward,
        QuestReward,
        MissionReward,
        TutorialReward,
        AchievementReward,
        CheatedProfileTask,
    }
}
