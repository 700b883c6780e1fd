using System.Collections.Generic;
using System.IO;

namespace Flash.Utils.FileSystem
{
    /// <summary>
    ///     File and directory helpers used by the cache and the support packages.
    /// </summary>
    public interface IFileSystemUtility
    {
        bool FileExists(string path);

        IEnumerable<string> GetEnumerateFiles(string path, string searchPattern, SearchOption searchOption);

        long GetFileSize(string path);

        void CreateDirectory(string path);

        void Copy(string sourceFileName, string destFileName, bool overwrite);

        void DeleteFileIgnoreErrors(string path);
    }
}
