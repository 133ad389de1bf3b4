namespace Assets.Scripts.NetworkClasses
{
    public enum QueueError
    {
        Unknown = 1,
        RequestFailed = 2,
        SecurityError = 3
    }
}
