using System;

namespace Assets.Scripts
{
    /// <summary>
    /// Flag operations on the [Flags] enums (AttackFlags, CardStatus, CardAbilities, CharacterMovement, HudElements, ContextualHelp, CardElements...)
    /// </summary>
    public static class EnumExtensions
    {
        public static bool Has<T>(this Enum type, T value)
        {
            long flag = Convert.ToInt64(value);
            return (Convert.ToInt64(type) & flag) == flag;
        }

        public static T Add<T>(this Enum type, T value)
        {
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(type) | Convert.ToInt64(value));
        }

        public static T Remove<T>(this Enum type, T value)
        {
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(type) & ~Convert.ToInt64(value));
        }
    }
}
