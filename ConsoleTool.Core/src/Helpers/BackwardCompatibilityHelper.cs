namespace ConsoleTool.Core.Helpers;

using System.IO;

public static class BackwardCompatibilityHelper
{
    private const string OldExtension = ".old";

    /// <summary>
    ///     Older installations kept the previous file as <c>Name.old.json</c> instead of
    ///     <c>Name.json.old</c>: returns that name for <paramref name="oldFileName"/> when such a file
    ///     exists, else null.
    /// </summary>
    public static string? GetCompatibleOldFileName(string oldFileName)
    {
        if (!oldFileName.EndsWith(OldExtension))
        {
            return null;
        }

        var fileName = oldFileName[..^OldExtension.Length];
        var compatibleFileName = Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty,
            Path.GetFileNameWithoutExtension(fileName) + OldExtension + Path.GetExtension(fileName));
        return File.Exists(compatibleFileName) ? compatibleFileName : null;
    }
}
