/*
 * Strips the directory and the last extension from a path, then one trailing ".var" segment, so
 * "conf/app.var.json" yields "app".
 */
using System.IO;

namespace Flash.Configuration.Extensions
{
    public static class StringExtensions
    {
        public static string GetConfigFileNameWithoutExtension(this string filePath)
        {
            // Null, empty or whitespace input is returned unchanged.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return filePath;
            }

            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            // The match is ordinal and case-sensitive, so ".VAR" stays.
            if (fileNameWithoutExtension.EndsWith(".var", System.StringComparison.Ordinal))
            {
                fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, fileNameWithoutExtension.Length - ".var".Length);
            }
            return fileNameWithoutExtension;
        }
    }
}
