namespace ConsoleTool.Core.Helpers;

using System.IO;
using System.Linq;

public static class FilePathResolver
{
    /// <summary>
    ///     Full path of the file, looked for as <see cref="PathResolver"/> does; null if not found.
    /// </summary>
    public static string? ResolvePath(string file)
    {
        return PathResolver.GetCandidates(file).FirstOrDefault(File.Exists);
    }
}
