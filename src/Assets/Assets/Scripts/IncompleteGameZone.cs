using System.Linq;

namespace Assets.Scripts
{
    /// <summary>
    /// A client's zone: its cards are unknown until the server reveals them (GainKnowledgeCommand),
    /// and it moves them as the server tells (DrawSpecificCardCommand).
    /// </summary>
    public class IncompleteGameZone : GameZone
    {
        public IncompleteGameZone(int giuid, ActorType owner, Character character, CardFactory cardFactory)
            : base(giuid, owner, character, cardFactory)
        {
        }

        public override void OnGameStart()
        {
            InitializeDrawPileWithUnknownCards();
        }

        public override void DrawSpecificCard(DrawSpecificCardCommand drawCommand)
        {
            var sourcePile = GetCardPile(drawCommand.FromPile);
            var destinationPile = GetCardPile(drawCommand.ToPile);
            if (sourcePile == null || destinationPile == null)
            {
                return;
            }

            var card = sourcePile.Find(c => c.SessionId == drawCommand.SessionId);
            if (card == null)
            {
                return;
            }

            sourcePile.Remove(card);
            destinationPile.Add(card);
            GenerateAppropriateEvent(drawCommand.FromPile, drawCommand.ToPile, card, drawCommand.Cause);

            if (drawCommand.PlayItForFree)
            {
                PlayCard(_character, card.SessionId, true);
            }
        }

        public override void GainKnowledge(GainKnowledgeCommand gainKnowledgeCommand)
        {
            var card = _cards.FirstOrDefault(c => c.SessionId == gainKnowledgeCommand.SessionId);
            if (card == null)
            {
                return;
            }

            var cardInfos = Globals.CardsDatabase.FindCard(gainKnowledgeCommand.DatabaseId);
            card.ResolveInfos(cardInfos);
            card.IsFoil = gainKnowledgeCommand.IsFoil;
        }
    }
}
