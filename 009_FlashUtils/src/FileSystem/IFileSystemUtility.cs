using System.Collections.Generic;
using System.IO;

namespace Flash.Utils.FileSystem
{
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
