/*
 * Lazily turns each path in a sequence into forward-slash form; a null sequence yields nothing
 * instead of throwing.
 */
using System.Collections.Generic;

namespace Flash.Utils.Misc.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<string> NormalizePathToUnix(this IEnumerable<string> collection)
        {
            foreach (var path in collection ?? System.Linq.Enumerable.Empty<string>())
                yield return path.NormalizePathToUnix();
        }
    }
}
