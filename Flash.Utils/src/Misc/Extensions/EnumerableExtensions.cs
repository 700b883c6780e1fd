/*
 * Small LINQ helpers: null to empty, a filter applied only when a flag is set, and an emptiness
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flash.Utils.Misc.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> me) => me ?? Enumerable.Empty<T>();

        public static IEnumerable<TSource> WhereIf<TSource>(
            this IEnumerable<TSource> source,
            bool condition,
            Func<TSource,bool> predicate)
        {
            // When condition is false the predicate is never called and the same sequence instance
            // comes back.
            return condition ? source.Where(predicate) : source;
        }


        /// <summary>
        /// Unlike EmptyIfNull, a null sequence throws here.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> me) =>
            me == null ? throw new ArgumentNullException(nameof(me)) : !me.Any();
    }
}
