/*
 * Recursive directory helpers that list or count every file in a tree, test whether a target path
 * lies inside a source directory, copy a tree into a target, and empty a tree.
 * RemoveSpecialCharacterOnLastChar strips trailing separators before path comparison and before
 * the listing walk. Each walk recurses once per subdirectory, so stack depth follows directory
 * nesting. The class is marked obsolete with the error flag set.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Talbetra.Flash.Common
{
    [Obsolete("Unused and unmaintained", true)]
    public class FileProcessor
    {
        /// <summary>
        /// The walk is depth-first. A directory's own files are appended before any subdirectory is
        /// visited, so a parent's files come before its children's in the list.
        /// </summary>
        private void SearchFiles(
            string targetDirectory,
            IList<string> fileNames)
        {
            var fileEntries = Directory.GetFiles(targetDirectory);

            foreach (var fileName in fileEntries)
                fileNames.Add(fileName);

            var subDirectoryEntries = Directory.GetDirectories(targetDirectory);

            foreach (var subdirectory in subDirectoryEntries)
                SearchFiles(subdirectory, fileNames);
        }

        /// <summary>
        /// The loop strips every trailing '/' or '\\', so "a/b//" becomes "a/b". An empty string
        /// makes Substring throw ArgumentOutOfRangeException, and "/" alone is trimmed to empty and
        /// then throws on the next check.
        /// </summary>
        private string RemoveSpecialCharacterOnLastChar(string directory)
        {
            while (directory.Substring(directory.Length - 1, 1).Equals("/") ||
                   directory.Substring(directory.Length - 1, 1).Equals("\\"))
            {
                directory = directory.Substring(0, directory.Length - 1);
            }

            return directory;
        }

        /// <summary>
        /// Returns false when the target equals the copy directory or has it as an ancestor, and
        /// true otherwise. The comparison is ordinal string equality, so case and relative versus
        /// absolute forms change the result.
        /// </summary>
        public bool CheckRootTargetDirectory(string copyDirectory, string targetDirectory)
        {
            copyDirectory = RemoveSpecialCharacterOnLastChar(copyDirectory);
            targetDirectory = RemoveSpecialCharacterOnLastChar(targetDirectory);
            while (targetDirectory != null && !targetDirectory.Equals(""))
            {
                if (targetDirectory.Equals(copyDirectory))
                    return false;
                // GetDirectoryName drops the last segment and returns null at a root, which ends
                // the loop. With copy "/a/b" and target "/a/b/c": "/a/b/c" does not match, "/a/b"
                // matches, so the method returns false.
                targetDirectory = Path.GetDirectoryName(targetDirectory);
            }

            return true;
        }

        public int GetFilesCount(string targetDirectory)
        {
            var numFiles = 0;
            // The count adds this directory's files to the recursive count of every subdirectory.
            var fileEntries = Directory.GetFiles(targetDirectory);

            foreach (var fileName in fileEntries)
                numFiles++;

            var subDirectoryEntries = Directory.GetDirectories(targetDirectory);

            foreach (var subdirectory in subDirectoryEntries)
                numFiles += GetFilesCount(subdirectory);

            return numFiles;
        }

        public IList<string> GetFilenames(string targetDirectory)
        {
            IList<string> fileNames = new List<string>();

            // A path that names a file, or a directory that does not exist, is rejected before the
            // walk with FileNotFoundException.
            if (File.Exists(targetDirectory) || !Directory.Exists(targetDirectory))
                throw new FileNotFoundException(string.Format("{0} is not a valid directory.", targetDirectory));

            targetDirectory = RemoveSpecialCharacterOnLastChar(targetDirectory);
            SearchFiles(targetDirectory, fileNames);

            return fileNames;
        }

        public void CopyFiles(string copyDirectory, string targetDirectory, bool isReplace)
        {
            IList<string> fileNames = new List<string>();

            if (File.Exists(copyDirectory) || !Directory.Exists(copyDirectory))
                throw new FileNotFoundException(string.Format("{0} is an invalid directory.", copyDirectory));

            // A target that exists as a file aborts the copy. An existing target directory is
            // allowed, and the source is merged into it.
            if (File.Exists(targetDirectory))
                throw new FileNotFoundException(string.Format("{0} is already exists.", targetDirectory));

            var dir = new DirectoryInfo(copyDirectory);
            try
            {
                foreach (var file in dir.EnumerateFiles())
                {
                    // The target directory is created only when a first file is copied. A source
                    // directory with no files of its own therefore gets no target folder at this
                    // level, unless a recursive call for a subdirectory that holds files creates
                    // the path.
                    if (!Directory.Exists(targetDirectory))
                        Directory.CreateDirectory(targetDirectory);

                    // isReplace is the overwrite flag. When it is false, an existing destination
                    // file makes CopyTo throw IOException.
                    file.CopyTo(Path.Combine(targetDirectory, file.Name), isReplace);
                }

                foreach (var subDir in dir.EnumerateDirectories())
                    CopyFiles(subDir.FullName, Path.Combine(targetDirectory, subDir.Name), isReplace);
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Empties the directory but keeps it. Files go first, then each subdirectory is emptied
        /// recursively before it is deleted, because DirectoryInfo.Delete() without the recursive
        /// flag needs an empty directory.
        /// </summary>
        public void DeleteFiles(string deleteDirectory)
        {
            if (!Directory.Exists(deleteDirectory))
                throw new FileNotFoundException(string.Format("{0} is an invalid directory.", deleteDirectory));

            var dir = new DirectoryInfo(deleteDirectory);
            try
            {
                foreach (var file in dir.EnumerateFiles())
                    file.Delete();

                foreach (var subDir in dir.EnumerateDirectories())
                {
                    DeleteFiles(subDir.FullName);
                    subDir.Delete();
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
    }
}
