/*
 * AI tutorial action data holding a hand index, which is not range-checked here.
 */
namespace Assets.Scripts
{
    public class PlayCardTutorialAiAction : TutorialAiAction
    {
        public int IndexInHand { get; set; }
    }
}
