/*
 * Ordered crafting step numbers from 0 to 4 with no gaps, where CRAFT_ONBOARDING_COMPLETED is the
 * highest.
 */
namespace Assets.Scripts.NetworkClasses
{
    public static class CraftingSteps
    {
        public const int DISCOVERY = 0;
        public const int OPEN_CRAFT = 1;
        public const int DESTROY_CARD = 2;
        public const int SHOW_MOON_SLIME = 3;
        public const int CRAFT_ONBOARDING_COMPLETED = 4;
    }
}
