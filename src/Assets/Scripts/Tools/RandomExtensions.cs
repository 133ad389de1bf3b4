using System;
using System.Collections.Generic;
using System.Reflection;

namespace Assets.Scripts
{
    public static class RandomExtensions
    {
        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Copies the generator with its current state: both copies give the same sequence from now on.
        /// </summary>
        public static Random Clone(this Random rng)
        {
            if (rng == null)
            {
                return null;
            }
            return (Random)DeepCopy(rng, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object DeepCopy(object source, Dictionary<object, object> copies)
        {
            if (source == null)
            {
                return null;
            }

            var type = source.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsPointer || typeof(Delegate).IsAssignableFrom(type))
            {
                return source;
            }

            object existingCopy;
            if (copies.TryGetValue(source, out existingCopy))
            {
                return existingCopy;
            }

            var array = source as Array;
            if (array != null)
            {
                var arrayCopy = (Array)array.Clone();
                copies.Add(source, arrayCopy);
                if (!type.GetElementType().IsPrimitive)
                {
                    for (int i = 0; i < arrayCopy.Length; i++)
                    {
                        arrayCopy.SetValue(DeepCopy(array.GetValue(i), copies), i);
                    }
                }
                return arrayCopy;
            }

            var copy = MemberwiseCloneMethod.Invoke(source, null);
            copies.Add(source, copy);
            for (var currentType = type; currentType != null; currentType = currentType.BaseType)
            {
                var fields = currentType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                foreach (var field in fields)
                {
                    if (field.FieldType.IsPrimitive || field.FieldType.IsEnum)
                    {
                        continue;
                    }
                    field.SetValue(copy, DeepCopy(field.GetValue(source), copies));
                }
            }
            return copy;
        }
    }
}
