/*
 * Gathers the suite communication steps behind one service: time sync, master URL sync, instrument
 * registration, labware download and plate-experiment clean-up tasks. Registration and labware
 * follow the same path. The repository bridge supplies a synchronization task for the activity,
 * the converter turns it into a task parameter, and the activity synchronizer processes it at
 * once.
 */
using Flash.DataModel.Database.Enums;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Feature.LowLevel.SuiteSynchronization.Core.Worker;
using Flash.Features.LowLevel.TimeSynchronization.Abstractions;
using Flash.NorvoLio.Client.Services;
using Flash.Storages.Entities.Bridges;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.Entities.Services.Interfaces;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core.Worker;

internal class SuiteImportantCommunicationTaskService : ISuiteImportantCommunicationTaskService
{
    private readonly ISynchronizationTaskRepository _synchronizationTaskRepository;
    private readonly IFlashPlateManagementService _flashPlateManagementService;
    private readonly IFlashDataModelConverter _flashDataModelConverter;
    private readonly ITimeSynchronizationHelper _timeSynchronization;
    private readonly IActivitySynchronizer _activitySynchronizer;
    private readonly IRepositoryBridge _repositoryBridge;
    private readonly IMasterUrlUpdater _masterUrlUpdater;

    public SuiteImportantCommunicationTaskService(IMasterUrlUpdater masterUrlUpdater,
        IRepositoryBridge repositoryBridge, IActivitySynchronizer activitySynchronizer,
        ITimeSynchronizationHelper timeSynchronization,
        IFlashDataModelConverter flashDataModelConverter,
        IFlashPlateManagementService flashPlateManagementService,
        ISynchronizationTaskRepository synchronizationTaskRepository)
    {
        _masterUrlUpdater = masterUrlUpdater;
        _repositoryBridge = repositoryBridge;
        _timeSynchronization = timeSynchronization;
        _activitySynchronizer = activitySynchronizer;
        _flashDataModelConverter = flashDataModelConverter;
        _flashPlateManagementService = flashPlateManagementService;
        _synchronizationTaskRepository = synchronizationTaskRepository;
    }

    public void SynchronizeTimeWithSuiteHost()
    {
        _timeSynchronization.SynchronizeTimeWithSuite();
    }
    
    public async Task SynchronizeMasterUrlAsync()
    {
        await _masterUrlUpdater.SynchronizeAsync();
    }

    public async Task RegisterInstrumentAsync()
    {
        // An exception from either await reaches the caller, which is how a failed registration
        // stops the worker's labware step.
        var registerToSuiteTask =
            await _repositoryBridge.AssureOneSynchronizationTaskInRepository(
                SynchronizationActivityEnum.RegisterToSuite);

        await _activitySynchronizer.ProcessTaskImmediatelyAsync(
            _flashDataModelConverter.ConvertSynchronizationTaskToIFlashTaskParam(registerToSuiteTask));
    }

    public async Task SynchronizeLabwareFilesAsync()
    {
        // Same path as registration, using the GetLabwareFiles activity.
        var getLabwareFilesTask = await _repositoryBridge.AssureOneSynchronizationTaskInRepository(
            SynchronizationActivityEnum.GetLabwareFiles);

        await _activitySynchronizer.ProcessTaskImmediatelyAsync(
            _flashDataModelConverter.ConvertSynchronizationTaskToIFlashTaskParam(getLabwareFilesTask));
    }

    /// <summary>
    /// The clean-up tasks are always created. Only when trySendToSuiteImmediately is true are they
    /// loaded back by their ids and processed one by one, so an exception on one leaves the rest
    /// unprocessed. When it is false, they are only stored.
    /// </summary>
    public async Task CreateMissingPlateExperimentSynchronizationTaskAsync(bool trySendToSuiteImmediately)
    {
        var plateExperimentsCleanUpTaskIds
            = await _flashPlateManagementService.CreatePlateExperimentCleanUpSynchronizationTasksAsync();

        if (trySendToSuiteImmediately)
        {
            var cleanSyncTasks = await _synchronizationTaskRepository
                .GetSynchronizationTasksByIdAsync(plateExperimentsCleanUpTaskIds);

            foreach (var cleanUpSyncTask in cleanSyncTasks)
            {
                await _activitySynchronizer.ProcessTaskImmediatelyAsync(
                    _flashDataModelConverter.ConvertSynchronizationTaskToIFlashTaskParam(cleanUpSyncTask));
            }
        }
    }
}
