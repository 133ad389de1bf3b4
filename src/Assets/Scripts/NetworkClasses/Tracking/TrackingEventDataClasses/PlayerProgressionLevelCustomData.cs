namespace Assets.Scripts.NetworkClasses
{
    public class PlayerProgressionLevelCustomData : CustomTrackingEventDataCommonWithTime
    {
    }
}
