namespace Assets.Scripts
{
    public static class DebugConstants
    {
        public static bool NoIDontWantToBeSpammedThankYou = false;
        public static bool SkipTutorial = false;
        public static bool UseCheat = false;
        public static bool SkipAutoLogin = false;
        public static bool ShowDebugUIButton = false;
        public static bool ForceSkipMulligan = false;
        public static bool DeterministicRandom = false;
    }
}
