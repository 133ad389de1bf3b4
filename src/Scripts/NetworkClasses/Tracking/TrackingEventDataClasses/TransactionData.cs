/*
 * Payload for one purchase: transaction id, item bought, currency spent and a transaction count,
 * all set through the constructor, the class's only one.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class TransactionData : CustomTrackingEventData
    {
        public string TransactionId;
        public int ItemId;
        public int CurrencySpent;
        public int TransactionNb;

        public TransactionData(string TransactionId, int ItemId, int CurrencySpent, int TransactionNb)
        {
            this.TransactionId = TransactionId;
            this.ItemId = ItemId;
            this.CurrencySpent = CurrencySpent;
            this.TransactionNb = TransactionNb;
        }
    }
}
