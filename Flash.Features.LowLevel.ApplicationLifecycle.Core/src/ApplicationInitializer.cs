/*
 * Brings the application up in order: it logs the software version, refreshes microplate reference
 * data from files, initializes the instrument operator, starts background workers, and creates
 * missing plate-experiment synchronization tasks. The barcode scan of all positions is queued only
 * when operator initialization reported no error. Workers and the database-inconsistency pass run
 * whatever that result was. If the operator's initialization throws, the exception propagates out
 * of InitializeAsync and nothing after it runs.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.JournalLogs.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Service;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.SupportPackages.Abstractions;
using Flash.Features.Business.TemporaryDataCleaners.Abstractions;
using Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.NorvoLio.Client.Worker;
using Flash.Utils.Application;
using Flash.Utils.Misc;
using Talbetra.Flash.Common.Logger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core;

using Module.Common;

public sealed class ApplicationInitializer : IApplicationInitializer
{
    private readonly ICSWLogger _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly IJournalLogsService _journalLogsService;

    private readonly IInitializeOperator _initializeOperator;
    private readonly ISuiteConnectionStatusService _suiteConnectionStatus;
    private readonly INormalOperatorInitializer _normalOperatorInitializer;
    private readonly ISupportPackageUploadWorker _supportPackageUploadWorker;
    private readonly ITemporaryDataCleanerWorker _temporaryDataCleanerWorker;
    private readonly NorvoLioStatusSynchronizerWorker _norvoLioStatusSynchronizerWorker;
    private readonly IMicroplateReferenceRepositoryUpdater _microplateReferenceRepositoryUpdater;

    public ApplicationInitializer(
        ICSWLogger logger,
        IServiceProvider serviceProvider,
        IJournalLogsService journalLogsService,
        IInitializeOperator initializeOperator,
        ISuiteConnectionStatusService suiteConnectionStatus,
        INormalOperatorInitializer normalOperatorInitializer,
        ISupportPackageUploadWorker supportPackageUploadWorker,
        ITemporaryDataCleanerWorker temporaryDataCleanerWorker,
        NorvoLioStatusSynchronizerWorker norvoLioStatusSynchronizerWorker,
        IMicroplateReferenceRepositoryUpdater microplateReferenceRepositoryUpdater)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _journalLogsService = journalLogsService;
        _initializeOperator = initializeOperator;
        _suiteConnectionStatus = suiteConnectionStatus;
        _normalOperatorInitializer = normalOperatorInitializer;
        _supportPackageUploadWorker = supportPackageUploadWorker;
        _temporaryDataCleanerWorker = temporaryDataCleanerWorker;
        _norvoLioStatusSynchronizerWorker = norvoLioStatusSynchronizerWorker;
        _microplateReferenceRepositoryUpdater = microplateReferenceRepositoryUpdater;
    }

    public async Task InitializeAsync()
    {
        _logger.LogInfo($"==> Software version: {AssemblyUtil.GetVersion()} <==");

        // Reference data is refreshed from files before any module is initialized.
        _microplateReferenceRepositoryUpdater.UpdateFromFiles();
        var initializationSucceeded = await InitializeModules();

        StartWorkers();
        // This runs after the workers have started, in its own DI scope, with the current suite
        // connection status.
        await HandleDbInconsistencies();

        // initializationSucceeded is false when the operator returned a non-None response code or
        // a null result; then no barcode scan is queued.
        if (initializationSucceeded)
        {
            _normalOperatorInitializer.QueueScanAllBarcodesOnInitialization();
        }

        _logger.LogInfo("==========> Application initializer finished <==========");
    }

    private async Task HandleDbInconsistencies()
    {
        _logger.LogInfo("=====> Handling Db inconsistencies)");
        // The scope is disposed at method end along with the scoped service resolved from it.
        using var scope = _serviceProvider.CreateScope();
        var scopedProvider = scope.ServiceProvider;
        await scopedProvider.GetRequiredService<ISuiteImportantCommunicationTaskService>()
            .CreateMissingPlateExperimentSynchronizationTaskAsync(_suiteConnectionStatus.IsConnected);
    }

    private void StartWorkers()
    {
        _logger.LogInfo("=====> Starting workers (not hosted services!)");
        
        _logger.LogInfo($"==> Starting: {_supportPackageUploadWorker.GetType().Name}");
        _supportPackageUploadWorker.StartWorker();
        _logger.LogInfo($"==> Starting: {_temporaryDataCleanerWorker.GetType().Name}");
        _temporaryDataCleanerWorker.StartWorker();
        _logger.LogInfo("==> Starting: NormalOperator");
        // Unlike the other workers, this one is started through the operator initializer rather
        // than a worker object of its own.
        _normalOperatorInitializer.StartWorker();
        _logger.LogInfo($"==> Starting: {nameof(NorvoLioStatusSynchronizerWorker)}");
        _norvoLioStatusSynchronizerWorker.Start();
    }

    private async Task<bool> InitializeModules()
    {
        _logger.LogInfo("=====> Initializing modules)");
        // result starts as null so the finally block can tell whether Initialize returned at all.
        InitializeOperatorResult? result = null;

        // The finally block runs even if Initialize throws; result is then still null, no journal
        // dump happens, and the exception continues upward.
        try
        {
            result = await _initializeOperator.Initialize();
        }
        finally
        {
            if (result?.WasUpdatePerformed ?? false)
            {
                // When the operator reports that an update was performed, the journal logs for the
                // last six hours of local time are dumped; at 14:00 that covers 08:00 to 14:00.
                _journalLogsService.DumpJournalLogs(DateTime.Now.Subtract(TimeSpan.FromHours(6)), DateTime.Now);
            }
        }

        // True only for ServiceResponseCode.None; a null result yields false.
        return result?.ServiceResponseCode == ServiceResponseCode.None;
    }
}
