namespace Assets.Scripts.NetworkClasses
{
    public class StandardTrackingEventData
    {
    }
}
