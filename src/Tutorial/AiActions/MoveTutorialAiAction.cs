/*
 * AI tutorial action data holding one integer board space value.
 */
namespace Assets.Scripts
{
    public class MoveTutorialAiAction : TutorialAiAction
    {
        public int Space { get; set; }
    }
}
