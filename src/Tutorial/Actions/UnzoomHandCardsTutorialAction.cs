/*
 * Tutorial action with no properties, so its type is the only information it carries.
 */
namespace Assets.Scripts
{
    public class UnzoomHandCardsTutorialAction : TutorialAction
    {
    }
}
