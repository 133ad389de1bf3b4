namespace Assets.Scripts.NetworkClasses
{
    public class CustomTrackingEventDataCommon : CustomTrackingEventData
    {
        public CustomTrackingEventDataCommon()
        {
            ProfileSession session = Menu.ClientProfileSession;
            if (session != null && session.Profile != null)
            {
                Season = session.Profile.season;
                IsVIP = session.Profile.IsVIP;
            }
        }

        public int Season { get; set; }
        public bool IsVIP { get; set; }
    }
}
