/*
 * Tutorial action with no properties, so it is told apart from other actions only by its type.
 */
namespace Assets.Scripts
{
    public class ResumeOpponentCardZoomTutorialAction : TutorialAction
    {
    }
}
