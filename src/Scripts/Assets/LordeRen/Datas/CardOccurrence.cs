/*
 * Holds a card id with two counters: how often it occurs in a deck and how often it was played.
 */
namespace Assets.Scripts
{
    public class CardOccurrence
    {
        public CardOccurrence()
        {
        }

        public int CardId { get; set; }
        public int DeckOccurrence { get; set; }
        public int PlayedOccurrence { get; set; }
    }
}
