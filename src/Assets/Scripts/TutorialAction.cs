/*
 * Defines tutorial steps as plain data objects. Each step type derives from an abstract base and
 * only holds settable properties, with no behaviour of its own.
 */
namespace Assets.Scripts
{
    /// <summary>
    /// The protected constructor means an instance can only be one of the derived step types. Code
    /// that receives a TutorialAction has to check its concrete type to read its data.
    /// </summary>
    public abstract class TutorialAction
    {
        protected TutorialAction() { }
    }

    public class DisplayTextTutorialAction : TutorialAction
    {
        public DisplayTextTutorialAction() { }

        public StringID TextId { get; set; }

        public ScreenPosition TextBoxPosition { get; set; }
    }

    public class DisplayContextualRuleTutorialAction : TutorialAction
    {
        public DisplayContextualRuleTutorialAction() { }

        public StringID TextId { get; set; }

        /// <summary>
        /// Nothing here checks the value, so any float is accepted as set, including zero or a
        /// negative number.
        /// </summary>
        public float Duration { get; set; }
    }

    public class DisplayPopupTutorialAction : TutorialAction
    {
        public DisplayPopupTutorialAction() { }

        public StringID TitleId { get; set; }

        public StringID ContentId { get; set; }
    }

    public class  DisplayChallengeIndicatorTutorialAction : TutorialAction
    {
        public DisplayChallengeIndicatorTutorialAction() { }

        public StringID TextId { get; set; }
    }

    public class ChangeHudElementsVisibilityTutorialAction : TutorialAction
    {
        public ChangeHudElementsVisibilityTutorialAction() { }

        public HudElements Elements { get; set; }

        public bool Visibility { get; set; }
    }

    public class LaunchPlayerTurnAnimationTutorialAction : TutorialAction
    {
        public LaunchPlayerTurnAnimationTutorialAction() { }

        public bool LocalPlayer { get; set; }
    }

    /// <summary>
    /// This class has the same shape as ChangeHudElementsVisibilityTutorialAction. Only the type
    /// tells the two steps apart.
    /// </summary>
    public class ApplyGlowOnHudElementsTutorialAction : TutorialAction
    {
        public ApplyGlowOnHudElementsTutorialAction() { }

        public HudElements Elements { get; set; }

        public bool Visibility { get; set; }
    }
}
