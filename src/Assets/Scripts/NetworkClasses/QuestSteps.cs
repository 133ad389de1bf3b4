/*
 * Quest step ids as const ints 0 to 3, which the compiler copies into any code that uses them.
 */
namespace Assets.Scripts.NetworkClasses
{
    public static class QuestSteps
    {
        public const int DISCOVERY = 0;
        public const int END_FIRST_QUEST = 1;
        public const int SHOW_OPT_IN_POPUP = 2;
        public const int QUEST_ONBOARDING_COMPLETED = 3;
    }
}
