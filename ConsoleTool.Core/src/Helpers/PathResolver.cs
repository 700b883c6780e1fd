namespace ConsoleTool.Core.Helpers;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

public static class PathResolver
{
    /// <summary>
    ///     The first existing file or folder among: the path as given (relative to the current
    ///     directory), relative to the application's base directory and to the executing assembly's folder;
    ///     the path as given when none exists.
    /// </summary>
    public static string ResolveValidPath(string path)
    {
        return GetCandidates(path).FirstOrDefault(p => File.Exists(p) || Directory.Exists(p)) ?? path;
    }

    internal static IEnumerable<string> GetCandidates(string path)
    {
        yield return Path.GetFullPath(path);
        yield return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, path));
        var assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        if (!string.IsNullOrEmpty(assemblyDirectory))
        {
            yield return Path.GetFullPath(Path.Combine(assemblyDirectory, path));
        }
    }
}
