/*
 * Mission event data that adds hidden HUD elements and contextual help to the mission number.
 */
namespace Assets.Scripts
{
    public class MissionStartedEventArgs : MissionEventArgs
    {
        public HudElements HiddenHudElements { get; set; }
        public ContextualHelp ContextualComments { get; set; }
    }
}
