using System;
using System.Collections.Generic;
using System.Reflection;

namespace Assets.Scripts
{
    public static class ConstantHelper
    {
        public static bool isValid(string value, Type type)
        {
            return GetConstants(type).Contains(value);
        }

        // Of two constants of the type, the one declared last; an unknown value loses.
        public static string getBestInOrder(string valueA, string valueB, Type type)
        {
            List<string> constants = GetConstants(type);
            int indexA = constants.IndexOf(valueA);
            int indexB = constants.IndexOf(valueB);
            if (indexA < 0 && indexB < 0)
            {
                return null;
            }
            return indexA >= indexB ? valueA : valueB;
        }

        private static List<string> GetConstants(Type type)
        {
            var constants = new List<string>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && field.FieldType == typeof(string))
                {
                    constants.Add((string)field.GetRawConstantValue());
                }
            }
            return constants;
        }
    }
}
