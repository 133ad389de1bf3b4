/*
 * Ordered main menu step numbers from 0 to 5 with no gaps. MENU_ONBOARDING_COMPLETED is the
 * highest, so inserting a step before it means renumbering it.
 */
namespace Assets.Scripts.NetworkClasses
{
    public static class MainMenuSteps
    {
        public const int CHOOSE_NICKNAME = 0;
        public const int TUTORIAL_REWARD = 1;
        public const int GO_TO_PLAY_MODE = 2;
        public const int GO_TO_MISSIONS = 3;
        public const int GO_TO_SHOP = 4;
        public const int MENU_ONBOARDING_COMPLETED = 5;
    }
}
