using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data {
    public static class LinqExtended {
        // See this discussion on stackoverflow for this function and its correct usage
        // http://stackoverflow.com/questions/489258/linq-distinct-on-a-particular-property
        public static IEnumerable<TSource> DistinctBy2<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) {
            // Keys compare by their default equality.
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source) {
                // Add returns false for a repeated key, so only the first element per key is
                // yielded, in source order.
                if (seenKeys.Add(keySelector(element))) {
                    yield return element;
                }
            }
        }
    }
}
