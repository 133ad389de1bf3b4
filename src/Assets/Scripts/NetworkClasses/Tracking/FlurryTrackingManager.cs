namespace Assets.Scripts.NetworkClasses
{
    public static class FlurryTrackingManager
    {
        public static void LogoutCompletedHandler()
        {
            ProfileSession session = Menu.ClientProfileSession;
            if (MsdkHandler.Instance == null || session == null || session.Profile == null)
            {
                return;
            }

            EndSessionTrackingData data = new EndSessionTrackingData();
            data.Session_nb = session.FlurrySessionNb;
            data.Player_Coins = session.Currency.ToString();
            data.Player_Last_Connection = JsTime.UnixEpoch.AddSeconds(session.FlurryPlayerLastConnection).ToString(FlurryAnalyticsHandler.DATETIME_FORMAT);
            data.Global_Playtime = session.Profile.TimeInGame;
            MsdkHandler.Instance.FlurrySendEndSessionEvent(data);
        }
    }
}
