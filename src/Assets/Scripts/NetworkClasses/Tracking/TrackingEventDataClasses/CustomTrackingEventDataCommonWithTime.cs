namespace Assets.Scripts.NetworkClasses
{
    public class CustomTrackingEventDataCommonWithTime : CustomTrackingEventDataCommon
    {
        public CustomTrackingEventDataCommonWithTime()
        {
            ProfileSession session = Menu.ClientProfileSession;
            if (session != null && session.Profile != null)
            {
                TimeInGame = session.Profile.TimeInGame;
            }
        }

        public int TimeInGame { get; set; }
    }
}
