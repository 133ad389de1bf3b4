using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts
{
    public static class EnumerableExtensions
    {
        /// <summary>Fisher-Yates shuffle of a copy of the sequence</summary>
        public static IEnumerable<T> ShuffleWith<T>(this IEnumerable<T> source, Random rng)
        {
            var items = source.ToList();
            var lastIndex = items.Count;
            while (lastIndex > 1)
            {
                var randomIndex = rng.Next(lastIndex);
                lastIndex--;
                var temp = items[randomIndex];
                items[randomIndex] = items[lastIndex];
                items[lastIndex] = temp;
            }
            return items;
        }
    }
}
