/*
 * Tutorial condition with no properties, so its type is the whole condition.
 */
namespace Assets.Scripts
{
    public class OpponentCardZoomTutorialCondition : TutorialCondition
    {
    }
}
