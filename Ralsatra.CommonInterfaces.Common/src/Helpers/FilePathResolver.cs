using System;
using System.IO;

namespace Ralsatra.CommonInterfaces.Common.Helpers
{
    public static class FilePathResolver
    {
        /// <summary>
        /// Full path of a file given absolute or relative to the application folder or the working folder;
        /// empty when it exists in none.
        /// </summary>
        public static string ResolvePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            if (Path.IsPathRooted(path))
            {
                return File.Exists(path) ? path : string.Empty;
            }

            foreach (var folder in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                var candidate = Path.GetFullPath(Path.Combine(folder, path));
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }

            return string.Empty;
        }
    }
}
