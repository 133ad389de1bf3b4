/*
 * Payload recording a card activated for a cost during a game, with the activation count, all set
 * through the constructor.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class PaidActivationData : CustomTrackingEventData
    {
        public string GameId;
        public int CardId;
        public int ActivationNB;

        public PaidActivationData(string GameId, int CardId, int ActivationNB)
        {
            this.GameId = GameId;
            this.CardId = CardId;
            this.ActivationNB = ActivationNB;
        }
    }
}
