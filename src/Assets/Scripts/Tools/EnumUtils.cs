using System;

namespace Assets.Scripts
{
    public static class EnumUtils
    {
        public static bool IsDefined<T>(string value)
        {
            return Enum.IsDefined(typeof(T), value);
        }

        public static T Str2Enum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        public static int GetCount<T>()
        {
            return Enum.GetValues(typeof(T)).Length;
        }
    }
}
