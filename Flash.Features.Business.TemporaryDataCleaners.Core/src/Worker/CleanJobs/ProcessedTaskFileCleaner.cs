/*
 * Clean job that deletes the file or folder recorded on each processed synchronization task and
 * then marks that task purged. StartClean gets a repository from the factory and blocks on its
 * async calls. It tallies the deleted bytes, and CalculateDirectorySize measures each folder
 * before removal so the totals describe what was deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Database.Interface;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.Entities.Services.Interfaces;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs;

internal sealed class ProcessedTaskFileCleaner : ICleanJob
{
    private readonly Func<ISynchronizationTaskRepository> _syncTaskRepositoryFactory;
    private readonly ICSWLogger _logger;
    private readonly IFlashDataModelConverter _modelConverter;

    public ProcessedTaskFileCleaner(ICSWLogger logger, Func<ISynchronizationTaskRepository> syncTaskRepositoryFactory, IFlashDataModelConverter modelConverter)
    {
        _logger = logger;
        _syncTaskRepositoryFactory = syncTaskRepositoryFactory;
        _modelConverter = modelConverter;
    }

    public void StartClean(CancellationToken cancellationToken)
    {
        // A repository is requested from the factory at the start of every run.
        var syncTaskRepository = _syncTaskRepositoryFactory.Invoke();

        IEnumerable<ISynchronizationQuery> processedSynchronizationEnumerable;

        try
        {
            // .Result blocks the worker thread; any failure arrives wrapped in an
            // AggregateException, lands in the catch, and ends the run before anything is deleted.
            var processedSyncTasksQuery = syncTaskRepository.GetProcessedTasksAsync().Result;

            processedSynchronizationEnumerable =
                _modelConverter.ConvertSynchronizationTasksToISynchronizationQuery(processedSyncTasksQuery);
        }
        catch (Exception ex)
        {
            _logger.LogError("Something wrong occurred while processing the task.", ex);
            return;
        }

        if (processedSynchronizationEnumerable == null ||
            !processedSynchronizationEnumerable.Any())
        {
            _logger.LogInfo("No processed synchronization tasks found.");

            return;
        }

        _logger.LogInfo($"Found {processedSynchronizationEnumerable.Count()} processed synchronization tasks. Attempting to remove processed tasks.");

        long totalDirsSize = 0,
            totalFilesSize = 0;

        int deletedDirsCount = 0,
            deletedFilesCount = 0;

        // If a task's path is neither a file nor a folder, the task is still marked purged. If a
        // delete or state change fails, the error is logged, the task's state is left as it was,
        // and the loop moves on.
        foreach (var task in processedSynchronizationEnumerable)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                _logger.LogInfo("Operation cancelled.");
                break;
            }

            var path = task.Path;

            try
            {
                if (File.Exists(path))
                {
                    var fileInfo = new FileInfo(path);
                    // The length is read before deleting, because it cannot be read once the file
                    // is gone.
                    var fileSize = fileInfo.Length;

                    File.Delete(path);
                    totalFilesSize += fileSize;
                    deletedFilesCount++;
                    _logger.LogDebug($"Deleting file: {path}");
                }
                else if (Directory.Exists(path))
                {
                    var dirSize = CalculateDirectorySize(path);

                    Directory.Delete(path, true);
                    totalDirsSize += dirSize;
                    deletedDirsCount++;
                    _logger.LogDebug($"Deleting directory: {path}");
                }

                syncTaskRepository.ChangeStateAsync(task.Id, SynchronizationStatusEnum.TaskPurged).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logger.LogError("Something wrong occurred while deleting file: " + path + ".", ex);
            }
        }

        // Integer division truncates: 5,000,000 folder bytes give 4882 and then 4 Mb, and file
        // totals under 1024 bytes show as 0kb; the summary is logged after a cancellation too.
        _logger.LogInfo($"Removal processed tasks finished. Removed {deletedFilesCount} files with total size {totalFilesSize / 1024}kb. " +
            $"Removed {deletedDirsCount} folders with total size {totalDirsSize / 1024 / 1024}Mb.");
    }

    /// <summary>
    /// Sums file lengths at every depth; a missing folder gives 0, and an empty one adds nothing.
    /// </summary>
    private long CalculateDirectorySize(string path)
    {
        var directory = new DirectoryInfo(path);

        if (!directory.Exists)
        {
             return 0;
        }

        var files = directory.GetFiles("*", SearchOption.AllDirectories);

        return files.Sum(file => file.Length);
    }
}
