// Stand-in for DevExpress Mvvm (not available here): only what Gartetix.GartetixX.Data calls.
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.Native
{
    public static class LinqExtensions
    {
        /// <summary>Runs the action for every item (e.g. of an ICollection navigation property).</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
