/*
 * Registers a shutdown routine on the host's stopping event and, when that event fires, tears the
 * application down in a fixed sequence. Background workers stop first, then the global shutdown
 * flag is raised, a synchronization-task pass runs in its own DI scope, every queued command is
 * aborted, each hardware module is shut down, and the instrument function library is shut down
 * last. Hardware module references are taken from the hardware info once, in the constructor, and
 * reused at shutdown. The log is flushed with a bounded wait at the very end.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Driver;
using Flash.Features.Business.SupportPackages.Abstractions;
using Flash.Features.Business.TemporaryDataCleaners.Abstractions;
using Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.NorvoLio.Client.Worker;
using Flash.Utils.Misc;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Threading.Tasks;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core;

using Module.BarcodeScanner.Abstractions;
using Module.Drawer;
using Module.Hand;
using Module.Imager;
using Module.PrimerRoller;
using Module.Thermocycler;
using Business.PlateProcessing.Operator.Operator.State;

public sealed class ApplicationFinalizer : IApplicationFinalizer
{
    private readonly IHostApplicationLifetime _hostApplicationLifetime;
    private readonly IInstrumentFunctionLifecycleService _instrumentFunctionLifecycleService;
    private readonly ICSWLogger _logger;
    private readonly ISupportPackageUploadWorker _supportPackageUploadWorker;
    private readonly ITemporaryDataCleanerWorker _temporaryDataCleanerWorker;
    private readonly NorvoLioStatusSynchronizerWorker _norvoLioStatusSynchronizerWorker;
    private readonly IServiceProvider _serviceProvider;

    private readonly IBarcodeScannerModule _barcodeScannerModule;
    private readonly IDrawerModule[] _drawerModules;
    private readonly IHandModule _handModule;
    private readonly IImagerModule _imagerModule;
    private readonly IPrimerRollerModule _primerRollerModule;
    private readonly ITCModule[] _thermoCyclerModules;
    private readonly ICommandsContainer _commandsContainer;

    public ApplicationFinalizer(
        ICSWLogger logger,
        IHardwareInfo hardwareInfo,
        ICommandsContainer commandsContainer,
        IHostApplicationLifetime hostApplicationLifetime,
        ISupportPackageUploadWorker supportPackageUploadWorker,
        ITemporaryDataCleanerWorker temporaryDataCleanerWorker,
        IInstrumentFunctionLifecycleService instrumentFunctionLifecycleService,
        NorvoLioStatusSynchronizerWorker norvoLioStatusSynchronizerWorker,
        IServiceProvider serviceProvider)
    {
        _instrumentFunctionLifecycleService = instrumentFunctionLifecycleService;
        _commandsContainer = commandsContainer;
        _logger = logger;
        _supportPackageUploadWorker = supportPackageUploadWorker;
        _temporaryDataCleanerWorker = temporaryDataCleanerWorker;
        _hostApplicationLifetime = hostApplicationLifetime;
        _norvoLioStatusSynchronizerWorker = norvoLioStatusSynchronizerWorker;

        _handModule = hardwareInfo.HandModule;
        _primerRollerModule = hardwareInfo.PrimerRollerModule;
        _thermoCyclerModules = hardwareInfo.ThermoCyclerModules;
        _imagerModule = hardwareInfo.ImagerModule;
        _drawerModules = hardwareInfo.DrawerModules;
        _barcodeScannerModule = hardwareInfo.BarcodeScannerModule;
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Shutdown only runs if this is called before the host starts stopping. Each call adds another
    /// callback, so calling it twice would run Shutdown twice. The callback runs synchronously on
    /// the thread that triggers ApplicationStopping.
    /// </summary>
    public void RegisterShutdown() =>
        _hostApplicationLifetime.ApplicationStopping.Register(Shutdown);

    private void Shutdown()
    {
        _logger.LogInfo("==========> Shutting down started <==========");

        // Workers are stopped before the shutdown flag is set and before commands are aborted.
        StopWorkers();

        _logger.LogInfo("==> Shutting down: ApplicationFinalizer");
        ShutdownStatus.SetShutdownStarted();

        _logger.LogInfo("Cleaning tasks...");
        // The stopping callback is synchronous, so the async task is blocked on here. If it
        // throws, the exception propagates and none of the later steps (command abort, device
        // shutdown, library shutdown, log flush) run.
        CleanTasks().GetAwaiter().GetResult();

        _logger.LogInfo("Aborting all commands...");
        _commandsContainer.AbortAllCommands();

        _logger.LogInfo("Stopping devices...");
        StopDevices();

        _logger.LogInfo("Shutting down instrument functions lib...");
        _instrumentFunctionLifecycleService.Shutdown();

        _logger.LogInfo("==========> Shutting down finished <==========");
        // The log4net flush waits at most 5000 ms, so shutdown is not held up indefinitely by
        // pending log output.
        LogManager.Flush(5000);
    }

    private async Task CleanTasks()
    {
        // A fresh scope lets a scoped service be resolved from the root provider held by this
        // class; the scope and its services are disposed when the method returns.
        using var scope = _serviceProvider.CreateScope();
        var scopedProvider = scope.ServiceProvider;
        // The argument is fixed at true here, whereas startup passes the live suite connection
        // status.
        await scopedProvider.GetRequiredService<ISuiteImportantCommunicationTaskService>().CreateMissingPlateExperimentSynchronizationTaskAsync(true);
    }

    private void StopWorkers()
    {
        _logger.LogInfo($"==> Shutting down: {_supportPackageUploadWorker.GetType().Name}");
        _supportPackageUploadWorker.StopWorker();

        _logger.LogInfo($"==> Shutting down: {_temporaryDataCleanerWorker.GetType().Name}");
        _temporaryDataCleanerWorker.StopWorker();

        _logger.LogInfo($"==> Shutting down: {nameof(NorvoLioStatusSynchronizerWorker)}");
        _norvoLioStatusSynchronizerWorker.Stop();
    }

    private void StopDevices()
    {
        _logger.LogInfo("Shutting down devices...");

        // Each module shutdown is wrapped separately, so an exception from one is logged with its
        // message and does not stop the remaining modules from shutting down.
        MiscUtils.TryCatchAction(() => _handModule.ShutDown(), ex => _logger.LogException(ex.Message, ex));
        MiscUtils.TryCatchAction(() => _imagerModule.Shutdown(), ex => _logger.LogException(ex.Message, ex));
        MiscUtils.TryCatchAction(() => _primerRollerModule.Shutdown(), ex => _logger.LogException(ex.Message, ex));
        MiscUtils.TryCatchAction(() => _barcodeScannerModule.ShutDown(), ex => _logger.LogException(ex.Message, ex));

        // Drawers and thermocyclers are arrays; each element gets its own guarded shutdown, and an
        // empty array is simply skipped.
        foreach (var drawer in _drawerModules)
        {
            MiscUtils.TryCatchAction(() => drawer.Shutdown(), ex => _logger.LogException(ex.Message, ex));
        }

        foreach (var cycler in _thermoCyclerModules)
        {
            MiscUtils.TryCatchAction(() => cycler.ShutDown(), ex => _logger.LogException(ex.Message, ex));
        }
    }
}
