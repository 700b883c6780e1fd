/*
 * Deletes locally stored image data on demand and brings the database task state into line with
 * it. ForceCleanImagesAsync removes the subdirectories of the Storage folder under the working
 * directory. It then resets the image transfer error statistics, notifies about unpurged image
 * transfer tasks per plate and run step, and marks every unpurged task purged.
 * ForceCleanImagesInBtrfsSnapshotAsync removes the matching Storage folder inside each directory
 * under /.snapshots except current. Both methods take the same static semaphore, so only one clean
 * of either kind runs at a time.
 */
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Database.Interface;
using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Storages.Entities.Bridges;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.Entities.Services.Interfaces;
using Talbetra.Flash.Common.Logger;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.TemporaryDataCleaners.Core;

internal class ImageCleaningService : IImageCleaningService
{
    /// <summary>
    /// Static, so every instance shares it; each method releases it in finally, so an early return
    /// or an exception never leaves it held.
    /// </summary>
    private static readonly SemaphoreSlim semaphoreSlim = new(1, 1);

    private readonly ICSWLogger _logger;
    private readonly IFlashDataModelConverter _flashDataModelConverter;
    private readonly IImageTransferManager _imageTransferManager;
    private readonly IRepositoryBridge _repositoryBridge;
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// A relative folder name that ForceCleanImagesAsync resolves against the working directory;
    /// the snapshot clean appends it after the working-directory path inside each snapshot.
    /// </summary>
    private readonly string _storageDirectory = "Storage";
    private const string SNAPSHOTS_DIRECTORY = "/.snapshots";
    private const string CURRENT_SNAPSHOT_DIRECTORY = "current";

    public ImageCleaningService(IServiceProvider serviceProvider, ICSWLogger logger,
        IFlashDataModelConverter flashDataModelConverter, IImageTransferManager imageTransferManager,
        IRepositoryBridge repositoryBridge)
    {
        _logger = logger;
        _imageTransferManager = imageTransferManager;
        _repositoryBridge = repositoryBridge;
        _serviceProvider = serviceProvider;
        _flashDataModelConverter = flashDataModelConverter;
    }

    public async Task ForceCleanImagesAsync()
    {
        await semaphoreSlim.WaitAsync();

        try
        {
            // The repository comes from a scope created for this call and disposed when the method
            // leaves.
            using var scope = _serviceProvider.CreateScope();
            var synchronizationTaskRepository = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();

            _logger.LogInfo("ForceCleanImages starts.");

            var storageDirectoryInCurrentPath = Path.Combine(Directory.GetCurrentDirectory(), _storageDirectory);

            if (!Directory.Exists(storageDirectoryInCurrentPath))
            {
                _logger.LogWarn($"Directory: {storageDirectoryInCurrentPath} does not exist, exiting ForceCleanImages");
                return;
            }

            // Only subdirectories are returned, so loose files directly in Storage and the Storage
            // folder itself are kept.
            var storageImageDirectories = Directory.GetDirectories(storageDirectoryInCurrentPath);

            foreach (var directoryPath in storageImageDirectories)
            {
                // The search path is absolute, so each entry is already absolute, and Path.Combine
                // returns a rooted second argument unchanged; the result is the entry itself.
                var fullDirectoryPath = Path.Combine(storageDirectoryInCurrentPath, directoryPath);
                _logger.LogInfo($"Removing directory: {fullDirectoryPath}");
                // A failure here is not caught in this method, so it propagates past the error
                // reset and task-state update, releasing the semaphore on the way out.
                Directory.Delete(fullDirectoryPath, true);
            }

            //Reset image transfer errors statistic to start new iteration in the Image Transfer
            _imageTransferManager.ClearImageTransferErrors(true);

            // Failures in this block are logged and end the method, which skips the done message.
            try
            {
                //Reset synchronized tasks DB state when they are not purged (cleaner already removed images)
                _logger.LogDebug("Fetching not purged tasks from database.");

                var tasksToDo = await synchronizationTaskRepository.GetUnpurgedTasksAsync();
                var unpurgedTasks = _flashDataModelConverter.ConvertSynchronizationTasksToISynchronizationQuery(tasksToDo);

                // Notifications go out before any state changes, and this call catches its own
                // exceptions, so a failed notification does not stop the purge marking.
                await SendImageTransferFinishNotification(unpurgedTasks);

                _logger.LogDebug("Setting purged state for unpurged tasks from database.");

                // Every unpurged task is marked, including the aborted and non-image tasks that
                // the notification skipped; the first failing update stops the rest through the
                // catch below.
                foreach (var task in unpurgedTasks)
                {
                    await synchronizationTaskRepository.ChangeStateAsync(task.Id, SynchronizationStatusEnum.TaskPurged);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Something wrong occurred while working with unpurged tasks from database, error message: " + ex.Message);
                return;
            }

            _logger.LogInfo("ForceCleanImages done.");
        }
        finally
        {
            semaphoreSlim.Release();
        }
    }

    public async Task ForceCleanImagesInBtrfsSnapshotAsync()
    {
        await semaphoreSlim.WaitAsync();

        try
        {
            _logger.LogInfo("ForceCleanImagesInBtrfsSnapshot starts.");

            // An absolute path at the filesystem root, independent of the working directory.
            if (!Directory.Exists(SNAPSHOTS_DIRECTORY))
            {
                _logger.LogDebug($"Directory: {SNAPSHOTS_DIRECTORY} does not exist, exiting ForceCleanImagesInBtrfsSnapshot");
                return;
            }

            var currentDirectoryFullPath = Path.GetFullPath(Directory.GetCurrentDirectory());
            // The path must be relative, or Path.Combine would drop the snapshot prefix: a working
            // directory of /opt/app becomes opt/app, so snapshot /.snapshots/a yields
            // /.snapshots/a/opt/app/Storage.
            var currentDirectoryFullPathWithoutRoot = RemoveRootFromPath(currentDirectoryFullPath);

            var snapshotDirectories = Directory.GetDirectories(SNAPSHOTS_DIRECTORY);

            foreach (var snapshotDirectoryPath in snapshotDirectories)
            {
                // Matched by the last path segment only, so the snapshot named current is left
                // untouched.
                if (GetDirectoryName(snapshotDirectoryPath) == CURRENT_SNAPSHOT_DIRECTORY)
                {
                    _logger.LogDebug($"Skipping current snapshot: {CURRENT_SNAPSHOT_DIRECTORY}.");
                    continue;
                }

                var snapshotStoragePath = Path.Combine(snapshotDirectoryPath, currentDirectoryFullPathWithoutRoot, _storageDirectory);

                if (!Directory.Exists(snapshotStoragePath))
                {
                    _logger.LogWarn($"Directory: {snapshotStoragePath} does not exist, moving on");
                    continue;
                }

                _logger.LogInfo($"Removing directory: {snapshotStoragePath}");
                // Deletes the whole Storage folder, not just its subdirectories; an exception here
                // stops the remaining snapshots and propagates.
                Directory.Delete(snapshotStoragePath, true);
            }

            _logger.LogInfo("ForceCleanImagesInBtrfsSnapshot done.");
        }
        finally
        {
            semaphoreSlim.Release();
        }
    }

    private static string GetDirectoryName(string path)
    {
        return new DirectoryInfo(path).Name;
    }

    /// <summary>
    /// For a rooted Unix-style path the root is "/", so removing that many leading characters
    /// leaves a relative path.
    /// </summary>
    private static string RemoveRootFromPath(string path)
    {
        var pathRoot = Path.GetPathRoot(path);

        return path.Remove(0, pathRoot.Length);
    }

    /// <summary>
    /// Sends one notification per plate barcode, plate UUID and run step among image transfer tasks
    /// that are not aborted, passing true and the group's task count. For example, tasks A and B on
    /// plate P step 2 and task C on plate Q step 1 give two calls, with counts 2 and 1.
    /// </summary>
    private async Task SendImageTransferFinishNotification(IEnumerable<ISynchronizationQuery> unpurgedTasks)
    {
        // Declared outside the loop so the warning can name the group being sent when an exception
        // occurs; they stay empty and zero if the failure comes before the first group.
        var plateUuid = string.Empty;
        var plateBarcode = string.Empty;
        int runStep = 0;
        try
        {
            var groupedImageUnPurgedTasks = unpurgedTasks
                .Where(t =>
                    t.SynchronizationActivityId == (int)SynchronizationActivityEnum.ImageTransfer &&
                    t.SynchronizationStatusId != (int)SynchronizationStatusEnum.TaskAborted)
                .GroupBy(t => new { t.PlateBarcode, t.PlateUuid, t.RunStepId });

            foreach (var group in groupedImageUnPurgedTasks)
            {
                plateUuid = group.Key.PlateUuid;
                plateBarcode = group.Key.PlateBarcode;
                runStep = group.Key.RunStepId;

                await _repositoryBridge.NotifyImageTransferStateAsync(plateBarcode, plateUuid, runStep, true, (uint)group.Count());
            }
        }
        catch (Exception e)
        {
            // Any exception ends the remaining notifications but is not rethrown.
            _logger.LogWarn($"On ForceClearImages failed to sent notification about finishing image transfer to " +
                $"PlateBarcode: {plateBarcode}, PlateUuid: {plateUuid}, RunStep: {runStep}. exception: {e.Message}");
        }
    }
}
