/*
 * Lists the counters an achievement can track, with None as 0 and the default.
 */
namespace Assets.Scripts.Achievments
{
    public enum AchievmentCounterType
    {
        None,
        Friends,
        ConnectToFaceBook,
        ConnectToUplay,
        CardCraft,
        MissionCompleted,
    }
}
