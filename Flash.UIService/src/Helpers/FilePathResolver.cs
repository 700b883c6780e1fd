using System.Reflection;

namespace Flash.UIService.Helpers;

/// <summary>
///     Provides method to find correct location of file inside deployed web project.
/// </summary>
public static class FilePathResolver
{
    /// <summary>
    /// Try to find correct location of given file inside deployed web project.
    /// First the file path is tried as it is.
    /// Second is tried file path relative to current working directory.
    /// Third is tried file path relative to root folder of deployed web application.
    /// Fourth is tried file path relative to folder from which the executing assembly is in.
    /// </summary>
    /// <param name="file">Path to the file.</param>
    /// <returns>Full physical path to the file or null if nothing was found.</returns>
    public static string? ResolvePath(string file)
    {
        if (File.Exists(file))
        {
            return Path.GetFullPath(file);
        }

        string path = Path.Combine(Directory.GetCurrentDirectory(), file);
        path = Path.GetFullPath(path);
        if (File.Exists(path))
        {
            return path;
        }

        path = Path.Combine(AppContext.BaseDirectory, file);
        path = Path.GetFullPath(path);
        if (File.Exists(path))
        {
            return path;
        }

        var executingAssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        if (string.IsNullOrEmpty(executingAssemblyDirectory))
        {
            return null;
        }

        path = Path.Combine(executingAssemblyDirectory, file);
        path = Path.GetFullPath(path);
        if (File.Exists(path))
        {
            return path;
        }

        return null;
    }
}
