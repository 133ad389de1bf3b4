namespace Assets.Scripts.NetworkClasses
{
    public class CustomTrackingEventData
    {
        public string PlayerId { get; set; }
        public string UPlayId { get; set; }
    }
}
