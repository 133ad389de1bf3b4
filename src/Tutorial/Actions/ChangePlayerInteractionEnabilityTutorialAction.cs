/*
 * Tutorial action data holding one Enabled flag, with the same shape as the hand variant.
 */
namespace Assets.Scripts
{
    public class ChangePlayerInteractionEnabilityTutorialAction : TutorialAction
    {
        public bool Enabled { get; set; }
    }
}
