/*
 * Tutorial action data holding which card elements to target and a visibility flag.
 */
namespace Assets.Scripts
{
    public class ApplyGlowOnCardElementsTutorialAction : TutorialAction
    {
        public CardElements Elements { get; set; }
        public bool Visibility { get; set; }
    }
}
