/*
 * Reasons for a craft variation, from CardCrafted (0) to LevelUpReward (5).
 */
namespace Assets.Scripts.NetworkClasses
{
    public enum CraftVariationChangeReason
    {
        CardCrafted,
        QuestReward,
        MissionReward,
        TutorialReward,
        AchievementReward,
        LevelUpReward,
    }
}
