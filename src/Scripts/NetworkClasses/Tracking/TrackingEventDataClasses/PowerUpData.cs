/*
 * Payload recording a card's power-up in a game and its PowerWindow value, all set through the
 * constructor.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class PowerUpData : CustomTrackingEventData
    {
        public string GameId;
        public int CardId;
        public int PowerWindow;

        public PowerUpData(string GameId, int CardId, int PowerWindow)
        {
            this.GameId = GameId;
            this.CardId = CardId;
            this.PowerWindow = PowerWindow;
        }
    }
}
