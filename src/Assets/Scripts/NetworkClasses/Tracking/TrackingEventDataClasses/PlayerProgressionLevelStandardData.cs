namespace Assets.Scripts.NetworkClasses
{
    public class PlayerProgressionLevelStandardData : StandardTrackingEventData
    {
        public PlayerProgressionLevelStandardData(string level)
        {
            Level = level;
        }

        public string Level { get; set; }
    }
}
