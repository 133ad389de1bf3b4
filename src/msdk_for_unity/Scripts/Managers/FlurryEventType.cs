public enum FlurryEventType
{
    START_SESSION,
    END_SESSION,
    IAP
}
