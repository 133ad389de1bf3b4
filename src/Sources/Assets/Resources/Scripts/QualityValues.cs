/*
 * Quality level names as string constants, each equal to its own identifier; for example, High is
 * "High".
 */
namespace Assets.Scripts
{
    public static class QualityString
    {
        public const string High = "High";
        public const string Medium = "Medium";
        public const string Low = "Low";
        public const string NotSupported = "NotSupported";
    }
}
