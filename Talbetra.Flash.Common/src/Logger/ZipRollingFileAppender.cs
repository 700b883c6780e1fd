/*
 * Extends a rolling log appender so that each time a log file is opened, a background task moves
 * older log files into a zip archive in the log folder. Files matching the current log's name
 * pattern are ordered by last write time. The newest MaxSizeRollBackupsBeforeZipped are left
 * alone; the rest are added to the archive and then deleted.
 */
namespace Talbetra.Flash.Common.Logger
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Security;
    using System.Threading.Tasks;

    using Talbetra.Common.Utility;

    /// <summary>
    /// Class responsible for pick log files routine to zip files
    /// which has exceeded the maximum number of backups before zipped.
    /// After zipped event, deletes the exceeded zipped files.
    /// </summary>
    public class ZipRollingFileAppender : LogRollingFileAppender
    {        
        /// <summary>
        /// Left at 0, nothing is kept back, so every matching file is archived.
        /// </summary>
        public int MaxSizeRollBackupsBeforeZipped { get; set; }

        protected override void OpenFile(string fileName, bool append)
        {
            base.OpenFile(fileName, append);
            // Runs after the base has opened the file, on a separate task, so the caller does not
            // wait for the zipping.
            Task.Run(() => ZipOldLogs());
        }

        private void ZipOldLogs()
        {
            var currentLog = new FileInfo(this.File);

            var logFolder = currentLog.Directory;
            if (logFolder == null || !logFolder.Exists)
                return;

            var logName = Path.GetFileNameWithoutExtension(currentLog.FullName);
            var ext = currentLog.Extension;
            // For example, LogFiles/app.txt gives the pattern "app.*.txt", which matches numbered
            // backups such as app.1.txt.
            var logNamePattern = string.Format("{0}.*{1}", logName, ext);

            var oldLogs = GetOldLogs(logFolder, logNamePattern).ToList();
            if (!oldLogs.Any())
                return;

            var archiveFile = Path.Combine(logFolder.ToString(), "logs-archive.zip");
            using (var zipToOpen = new FileStream(archiveFile, FileMode.OpenOrCreate))
            {
                using (var archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
                {
                    // Iterates over a copy because failures remove files from oldLogs inside the
                    // loop. That removal keeps a file that could not be archived from being
                    // deleted below.
                    foreach (var log in oldLogs.ToList())
                    {
                        try
                        {
                            archive.CreateEntryFromFile(log.FullName, log.Name);
                        }
                        catch (System.IO.IOException)
                        {
                            oldLogs.Remove(log);
                        }
                        catch (System.UnauthorizedAccessException)
                        {
                            oldLogs.Remove(log);
                        }
                    }
                }
            }

            foreach (var log in oldLogs)
            {
                try
                {
                    // A file that cannot be deleted stays in place and the error is ignored.
                    System.IO.File.Delete(log.FullName);
                }
                catch (System.IO.IOException)
                {
                }
                catch (System.UnauthorizedAccessException)
                {
                }
            }
        }

        private IEnumerable<FileInfo> GetOldLogs(DirectoryInfo rootFolder, string logFilePattern)
        {
            var files = rootFolder.GetFiles(logFilePattern);
            var filesThatAreNotToBeZipped = files.OrderByDescending(f => f.LastWriteTime).Take(MaxSizeRollBackupsBeforeZipped);
            var exceededFiles = files.Except(filesThatAreNotToBeZipped);

            return exceededFiles;
        }
    }
}
