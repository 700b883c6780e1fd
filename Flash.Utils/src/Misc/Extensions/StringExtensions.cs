/*
 * String comparisons under the invariant culture, plus a helper that turns path backslashes into
 * forward slashes.
 */
using System;

namespace Flash.Utils.Misc.Extensions
{
    public static class StringExtensions
    {
        public static bool DifferentThan(this string a, string b) => String.Compare(a, b, StringComparison.InvariantCulture) != 0;

        public static bool LowerThan(this string a, string b) => String.Compare(a, b, StringComparison.InvariantCulture) < 0;
        public static string NormalizePathToUnix(this string path)
        {
            // Pairs of backslashes are replaced first, so a pair becomes one slash: a\\b and a\b
            // both give a/b.
            path = path.Replace("\\\\", "/").Replace(@"\", "/");
            return path;
        }
    }
}
