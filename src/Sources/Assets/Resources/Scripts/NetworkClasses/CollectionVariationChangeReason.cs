/*
 * Why the card collection changed, from Booster (0) to LevelUpReward (5).
 */
namespace Assets.Scripts.NetworkClasses
{
    public enum CollectionVariationChangeReason
    {
        Booster,
        MissionReward,
        QuestReward,
        AchievementReward,
        CardCrafted,
        LevelUpReward,
    }
}
