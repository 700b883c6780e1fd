namespace Flash.UpdateTool.Configuration.Extensions;

using System;
using System.IO;

public static class PathExtensions
{
    /// <summary>
    ///     True when <paramref name="path"/> is the file <paramref name="settingsPath"/> names: the same
    ///     path, or a path ending with it (settings name files relative to the configuration folder).
    /// </summary>
    public static bool Equals(string path, string settingsPath)
    {
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(settingsPath))
        {
            return false;
        }

        var file = Normalize(path);
        var name = Normalize(settingsPath);
        return file.Equals(name, StringComparison.Ordinal) || file.EndsWith("/" + name, StringComparison.Ordinal);
    }

    private static string Normalize(string path) => path.Replace(Path.DirectorySeparatorChar, '/').Replace('\\', '/');
}
