/*
 * Ordered deck builder step numbers from 0 to 3, where DECK_ONBOARDING_COMPLETED is the highest.
 */
namespace Assets.Scripts.NetworkClasses
{
    public static class DeckBuilderSteps
    {
        public const int FIRST_TIME = 0;
        public const int CREATE_NINJA_DECK = 1;
        public const int ADD_CARD_TO_DECK = 2;
        public const int DECK_ONBOARDING_COMPLETED = 3;
    }
}
