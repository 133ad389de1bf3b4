/*
 * Tutorial action data holding a single Enabled flag and no other settings.
 */
namespace Assets.Scripts
{
    public class ChangePlayerHandInteractionEnabilityTutorialAction : TutorialAction
    {
        public bool Enabled { get; set; }
    }
}
