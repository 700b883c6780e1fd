using System;
using System.Collections.Generic;
using System.IO;
using Talbetra.Flash.Common.Logger;

namespace Flash.Utils.FileSystem
{
    public class FileSystemUtility : IFileSystemUtility
    {
        private readonly ICSWLogger _logger;

        public FileSystemUtility(ICSWLogger logger)
        {
            _logger = logger;
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public IEnumerable<string> GetEnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.EnumerateFiles(path, searchPattern, searchOption);
        }

        public long GetFileSize(string path)
        {
            return new FileInfo(path).Length;
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public void DeleteFileIgnoreErrors(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                _logger?.LogWarn($"Could not delete file '{path}': {e.Message}");
            }
        }
    }
}
