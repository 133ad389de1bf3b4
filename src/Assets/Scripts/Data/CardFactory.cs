namespace Assets.Scripts
{
    /// <summary>
    /// Creates the cards of a game session. Session ids are given in creation order, so sessions
    /// that create their cards in the same order agree on them.
    /// </summary>
    public class CardFactory
    {
        private int _lastCardId;

        public int GenerateCardId()
        {
            _lastCardId++;
            return _lastCardId;
        }

        public Card GenerateCardFromDb(int databaseId, int cardId)
        {
            var cardInfos = Globals.CardsDatabase.FindCard(databaseId);
            return new Card(cardInfos, cardId);
        }

        public Card GenerateUnknownCard(int cardId)
        {
            var cardInfos = Globals.CardsDatabase.GetOrCreateUnknownReferenceCard();
            return new Card(cardInfos, cardId);
        }
    }
}
