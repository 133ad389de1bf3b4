/*
 * AI tutorial action data holding only the integer id of a card.
 */
namespace Assets.Scripts
{
    public class ActivateCardTutorialAiAction : TutorialAiAction
    {
        public int CardId { get; set; }
    }
}
