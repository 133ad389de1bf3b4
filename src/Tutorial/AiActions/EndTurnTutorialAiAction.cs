/*
 * AI tutorial action with no properties, so its type is the only information it carries.
 */
namespace Assets.Scripts
{
    public class EndTurnTutorialAiAction : TutorialAiAction
    {
    }
}
