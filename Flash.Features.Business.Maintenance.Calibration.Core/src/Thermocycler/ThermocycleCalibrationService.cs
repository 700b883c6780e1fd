/*
 * Runs thermocycler calibration maintenance for one cycler, chosen by name. The steps are: move a
 * calibration plate from a drawer into the cycler, run a calibration or an adjustment, then return
 * the plate to its drawer, with retry, cancel and unclamp helpers alongside. The move, calibration
 * and adjustment methods share one pattern. A chain of command-evaluator checks runs first, and
 * only when it reports Success is a command built, registered in the command container under the
 * module name, and started. The method then awaits it, reads the error code from its task, and
 * abandons the registration. The container is the state these methods share: cancel and unclamp
 * find running commands by looking them up in it by module name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler.Concrete;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Generic.ClamperCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.MovePlateCommand;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.ThermoController;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler;

/// <summary>
/// Drives plate moves and calibration or adjustment commands for one thermocycler at a time,
/// located by module name in the instrument's cycler list.
/// </summary>
public class ThermocycleCalibrationService : IThermocycleCalibrationService
{
    #region Private Fields

    private readonly IThermocyclerCalibrationOutputService _thermocyclerCalibrationOutputService;
    /// <summary>
    /// Supplies the fluent precondition chain whose CheckAndProceed either runs the command factory
    /// or yields a failing response code.
    /// </summary>
    private readonly IMaintenanceCommandEvaluator _commandEvaluator;
    /// <summary>
    /// Per-module registry of running commands, keyed by command type and module name; cancellation
    /// and unclamping depend on the entries stored here.
    /// </summary>
    private readonly IMaintenanceCommandContainer _commandContainer;
    /// <summary>
    /// Maps barcodes to plate positions; used to find a plate's drawer slot and the plate held by a
    /// cycler.
    /// </summary>
    private readonly IBarcodesTracker _barcodesTracker;
    private readonly ICacheService _cacheService;
    private readonly IHardwareInfo _hardwareInfo;
    private readonly IMessageBus _messageBus;
    private readonly ICSWLogger _logger;
    private readonly IHandModule _handModule;
    /// <summary>
    /// Indexed by a plate position's Module.ID to pick the drawer driver for that position.
    /// </summary>
    private readonly IDrawerModule[] _drawerModules;
    /// <summary>
    /// Searched by Name in every public method; First throws InvalidOperationException when no
    /// cycler has the requested name.
    /// </summary>
    private readonly ITCModule[] _thermoCyclerModules;
    private readonly IBarcodeScannerModule _barcodeScannerModule;
    private readonly IErrorClearingRequestHandler _errorClearingRequestHandler;
    private readonly IMaintenanceCommandNotifier _commandNotifier;

    #endregion

    #region Constructors

    public ThermocycleCalibrationService(ICSWLogger logger,
        IMessageBus messageBus,
        IInstrumentModules modules,
        IHardwareInfo hardwareInfo,
        ICacheService cacheService,
        IBarcodesTracker barcodesTracker,
        IMaintenanceCommandNotifier commandNotifier,
        IMaintenanceCommandEvaluator commandEvaluator,
        IMaintenanceCommandContainer commandContainer,
        IThermocyclerCalibrationOutputService thermocyclerCalibrationOutputService,
        IErrorClearingRequestHandler errorClearingRequestHandler)
    {
        _logger = logger;
        _messageBus = messageBus;
        _hardwareInfo = hardwareInfo;
        _cacheService = cacheService;
        _barcodesTracker = barcodesTracker;
        _commandNotifier = commandNotifier;
        _commandEvaluator = commandEvaluator;
        _commandContainer = commandContainer;
        _thermocyclerCalibrationOutputService = thermocyclerCalibrationOutputService;
        _errorClearingRequestHandler = errorClearingRequestHandler;

        // Module references are captured once here, so the service always works against the
        // modules it received at construction.
        _handModule = modules.Hand;
        _drawerModules = modules.Drawers;
        _thermoCyclerModules = modules.TCModules;
        _barcodeScannerModule = modules.BarcodeScanner;
    }

    #endregion

    #region Move Plate

    /// <summary>
    /// Moves the plate with this barcode from its drawer into the named cycler and clamps it there
    /// only if the move reports Success; returns the check code or the move's error code.
    /// </summary>
    public async Task<ServiceResponseCode> MovePlateToCyclerAsync(string barcode, string moduleName)
    {
        ThrowIfNoModuleName(moduleName);
        var targetModule = _thermoCyclerModules.First(tc => tc.Name == moduleName);

        _logger.LogInfo($"Proceed with move of plate {barcode} plate to {moduleName}");

        // The checks run in the order written. They cover: no calibration or move already on this
        // module, the cycler ready and empty, the hand ready, and the drawer holding the barcode
        // ready. The factory's tuple is used only when checkResultCode is Success.
        var (movePlateCommand, movePlateProcess) = _commandEvaluator
            .IsNoOtherCommandRun(moduleName, nameof(ThermocycleCalibrationCommand))
            .IsModuleReady(targetModule)
            .IsNoPlateInModule(targetModule)
            .IsNoOtherCommandRun(moduleName, nameof(MovePlateCommand))
            .IsHandReady()
            .IsDrawerWithPlateReady(barcode)
            .CheckAndProceed(() =>
            {
                // The drawer slot found here is both the move's source and, via its Module.ID, the
                // drawer driver passed to the command.
                var sourcePlatePosition = _barcodesTracker.SearchBarcodeInDrawer(barcode);

                var dataModelTask = new MovePlateTask(new PlateInfo(barcode, null, null, sourcePlatePosition), ReturnTaskType.ReturnPlate, isCoverLidRequested: true);

                var command = new MovePlateCommand(
                    _handModule,
                    sourcePlatePosition,
                    new(targetModule),
                    dataModelTask,
                    _drawerModules[sourcePlatePosition.Module.ID],
                    null,
                    _thermoCyclerModules,
                    _barcodeScannerModule,
                    _logger,
                    _messageBus,
                    _barcodesTracker);

                // Registered before RunAsync starts, so lookups by module name can find the
                // command while it runs.
                _commandContainer.SetCommand<MovePlateCommand>(command, moduleName);

                return (command, command.RunAsync());

            }, out var checkResultCode);

        if (checkResultCode != ServiceResponseCode.Success)
        {
            _logger.LogWarn(
                $"Could not deliver plate with {nameof(MovePlateCommand)}. Plate {barcode} to {moduleName}, check result code {checkResultCode}");
            return checkResultCode;
        }

        // A failed move is read from ProtocolTask.ErrorCode after completion rather than caught as
        // an exception here.
        await movePlateProcess;

        var response = movePlateCommand.ProtocolTask.ErrorCode;
        
        _logger.LogInfo($"Move plate end with: {response}, state {movePlateCommand.ProtocolTask.State} on module name {moduleName}");

        if (response == ServiceResponseCode.Success)
        {
            targetModule.ClampCartridge();
        }
        else
        {
            _logger.LogError($"Could not store plate with {nameof(MovePlateCommand)}. Plate {barcode} to {moduleName}, process result: {response}");
        }

        // Runs on both success and failure results, so the module slot is free for the next
        // command; it is skipped only if awaiting throws.
        _commandContainer.AbandonCommand<MovePlateCommand>(moduleName);

        return response;
    }

    /// <summary>
    /// Re-seats the plate in the cycler after an error: clears calibration errors, unclamps, has
    /// the hand retrieve and store the plate at the same position, then clamps again. Work runs
    /// synchronously and the result is wrapped in a completed Task.
    /// </summary>
    public Task<ServiceResponseCode> PrepareRetry(string moduleName)
    {
        // This log line is written before the name check, so it also appears for an empty or
        // whitespace name that then throws.
        _logger.LogInfo("Prepararing retry for thermocycler module " + moduleName);

        ThrowIfNoModuleName(moduleName);
        var targetModule = _thermoCyclerModules.First(tc => tc.Name == moduleName);
        var errorClearingResult = _errorClearingRequestHandler.ClearThermocyclerCalibrationErrors(targetModule, 10);
        if (errorClearingResult != ServiceResponseCode.Success)
        {
            _logger.LogError($"Could not clear errors for thermocycler module {moduleName}, result code {errorClearingResult}");
            return Task.FromResult(errorClearingResult);
        }

        try
        {
            targetModule.UnClamp();
            // Checked before touching the plate, so an empty cycler is marked faulted with
            // PlateNotFoundInModule instead of sending the hand to an empty slot.
            if (!targetModule.HasPlate())
            {
                targetModule.SetFault(ServiceResponseCode.PlateNotFoundInModule);
                return Task.FromResult(ServiceResponseCode.PlateNotFoundInModule);
            }

            var source = new PlatePosition(targetModule);
            _handModule.Retrieve(source);

            // Storing to the same PlatePosition it was retrieved from puts the plate back in this
            // cycler.
            _handModule.Store(source);
            targetModule.ClampCartridge();
            
            // Re-checked after clamping to confirm the plate is still detected once the hand has
            // put it back.
            if (!targetModule.HasPlate())
            {
                targetModule.SetFault(ServiceResponseCode.PlateNotFoundInModule);
                return Task.FromResult(ServiceResponseCode.PlateNotFoundInModule);
            }

            return Task.FromResult(ServiceResponseCode.Success);
        }
        catch (ServiceResponseException se)
        {
            return Task.FromResult(se.ResponseCode);
        }
        catch (Exception _)
        {
            return  Task.FromResult(ServiceResponseCode.ResponseCodeGeneric);
        }
    }
    
    /// <summary>
    /// Returns the plate currently tracked for the named cycler to its drawer and reports the
    /// move's error code, or the failing check code.
    /// </summary>
    public async Task<ServiceResponseCode> MoveCyclerCalibrationPlateToDrawerAsync(string moduleName)
    {
        ThrowIfNoModuleName(moduleName);

        var plateInfo = _barcodesTracker.GetPlateInfo(moduleName);
        var barcode = plateInfo.Barcode;
        // This searched position is only used for the drawer-readiness check and log text; the
        // move itself targets InitialPositionAtDrawer from the plate info.
        var platePositionOnDrawer = _barcodesTracker.SearchBarcodeInDrawer(barcode);

        var targetModule = _thermoCyclerModules.First(tc => tc.Name == moduleName);

        var (returnPlateCommand, returnPlateProcess) = _commandEvaluator
            .IsNoOtherCommandRun(moduleName, nameof(ThermocycleCalibrationCommand))
            .IsAnyPlateInModule(targetModule)
            .IsNoOtherCommandRun(moduleName, nameof(MovePlateCommand))
            .IsHandReady()
            .IsDrawerReadyForHostingPlate(platePositionOnDrawer)            
            .CheckAndProceed(() =>
            {
                var dataModelMovePlateTask = new MovePlateTask(plateInfo, ReturnTaskType.ReturnPlate, isCoverLidRequested: true);
                var source = new PlatePosition(targetModule);
                var destination = plateInfo.InitialPositionAtDrawer;

                // The destination drawer is homed inside the factory, so this happens only after
                // all checks have passed and before the move command is created.
                var driver = (IModuleWithHome)_drawerModules[destination.Module.ID];
                driver.Home();

                var command = new MovePlateCommand(_handModule,
                    source,
                    destination,
                    dataModelMovePlateTask,
                    _drawerModules[destination.Module.ID],
                    null,
                    _thermoCyclerModules,
                    _barcodeScannerModule,
                    _logger,
                    _messageBus,
                    _barcodesTracker);

                _commandContainer.SetCommand<MovePlateCommand>(command, moduleName);

                return (command, command.RunAsync());
            }, out var checkResultCode);

        if (checkResultCode != ServiceResponseCode.Success)
        {
            _logger.LogWarn(
                $"Could not return plate with {nameof(MovePlateCommand)}. " +
                $"Plate {barcode} from {moduleName} to {platePositionOnDrawer}, check result code {checkResultCode}");
            
            return checkResultCode;
        }

        await returnPlateProcess;

        // The tracker is told the plate left the cycler after the move finishes, whether or not
        // the move reported Success.
        _barcodesTracker.PlateLeftModule(barcode);

        var response = returnPlateCommand.ProtocolTask.ErrorCode;
        if (response != ServiceResponseCode.Success)
        {
            _logger.LogError(
                $"Could not return plate with {nameof(MovePlateCommand)}. " +
                $"Plate {barcode} from {moduleName} to {platePositionOnDrawer}, process response: {response}");
        }

        _commandContainer.AbandonCommand<MovePlateCommand>(moduleName);

        return response;
    }
    #endregion

    #region Start Calibration

    /// <summary>
    /// Runs a calibration on the named cycler with the plate it holds and returns the task's error
    /// code together with its calibration output. There is no name validation here, so an unknown
    /// name throws from First.
    /// </summary>
    public async Task<(ServiceResponseCode, CyclerCalibrationResult?)> StartThermoCalibrationAsync(string moduleName)
    {
        var targetModule = _thermoCyclerModules.First(tc => tc.Name == moduleName);
        // Plate info is read before the checks run, so the barcode is available for the failure
        // log even when the checks fail.
        var plateInfo = _barcodesTracker.GetPlateInfo(moduleName);
        var barcode = plateInfo.Barcode;

        var (calibrationCommand, calibrationProcess) =
            _commandEvaluator
                .IsNoOtherCommandRun(moduleName, nameof(ThermocycleCalibrationCommand))
                .IsAnyPlateInModule(targetModule)
                .CheckAndProceed(() =>
                {
                    // Calibration settings are fetched from the cache each time a command is
                    // built, so the current cached values apply to every run.
                    var calibrationTask = new TcMaintenanceTask(moduleName, barcode, CyclerMaintenanceType.Calibration);
                    var command = new ThermocycleCalibrationCommand(
                        targetModule, 
                        _cacheService.GetCyclerCalibrationSettings(), 
                        calibrationTask,
                        _commandNotifier,
                        _thermocyclerCalibrationOutputService,
                        _logger);

                    _commandContainer.SetCommand<ThermocycleCalibrationCommand>(command, moduleName);

                    var process = command.RunAsync();

                    return (command, process);
                }, out var checkResultCode);

        if (checkResultCode != ServiceResponseCode.Success)
        {
            _logger.LogError($"Could not start calibration of {moduleName} with plate {barcode}, check result code {checkResultCode}");
            // No command was created, so the calibration output half of the tuple is null.
            return (checkResultCode, null);
        }

        await calibrationProcess;

        var calibrationResult = calibrationCommand.CurrentTask.ErrorCode;
        if (calibrationResult != ServiceResponseCode.Success)
        {
            _logger.LogError($"Calibration of {moduleName} with plate {barcode} failed, result code {calibrationResult}");
        }

        // The output is returned even when calibrationResult is not Success, so callers must check
        // the code before using it.
        var calibrationOutput = calibrationCommand.CurrentTask.CalibrationResult;

        _commandContainer.AbandonCommand<ThermocycleCalibrationCommand>(moduleName);

        return (calibrationResult, calibrationOutput);
    }

    #endregion

    #region Start Adjustment
    /// <summary>
    /// Runs an adjustment on the named cycler's plate and returns the adjustment task's error code
    /// or the failing check code.
    /// </summary>
    public async Task<ServiceResponseCode> StartThermoAdjustmentAsync(string moduleName)
    {
        var targetModule = _thermoCyclerModules.First(tc => tc.Name == moduleName);

        var (adjustmentCommand, adjustmentProcess) =
            _commandEvaluator
                .IsNoOtherCommandRun(moduleName, nameof(ThermocycleAdjustmentCommand))
                .IsAnyPlateInModule(targetModule)
                .CheckAndProceed(() =>
                {
                    // Plate info is looked up inside the factory, so it is read only once the
                    // checks have passed.
                    var plateInfo = _barcodesTracker.GetPlateInfo(moduleName);
                    var barcode = plateInfo.Barcode;
                    var adjustmentTask = new TcMaintenanceTask(moduleName, barcode, CyclerMaintenanceType.Adjustment);

                    var command = new ThermocycleAdjustmentCommand(
                        targetModule,
                        _cacheService.GetCyclerCalibrationSettings(),
                        adjustmentTask,
                        _commandNotifier,
                        _logger);
                    _commandContainer.SetCommand<ThermocycleAdjustmentCommand>(command, moduleName);
                    return (command, command.RunAsync());
                }, out var checkResultCode);

        if (checkResultCode != ServiceResponseCode.Success)
        {
            _logger.LogError($"Could not start adjustment of {moduleName}, check result code {checkResultCode}");
            return checkResultCode;
        }

        await adjustmentProcess;

        var response = adjustmentCommand.CurrentTask.ErrorCode;
        if (response != ServiceResponseCode.Success)
        {
            _logger.LogError($"Adjustment of {moduleName} failed, result code {response}");
        }

        _commandContainer.AbandonCommand<ThermocycleAdjustmentCommand>(moduleName);

        return response;
    }
    #endregion

    #region Cancel Calibration

    /// <summary>
    /// Requests cancellation of every registered calibration and adjustment command across all
    /// cyclers and waits for all of them to finish. It returns Success once they are awaited,
    /// including when none were registered.
    /// </summary>
    public async Task<ServiceResponseCode> CancelThermoCalibrationAsync()
    {
        List<Task> awaitingCancellations = new ();

        // Select is lazy; the container is queried while the foreach below enumerates, one lookup
        // per cycler.
        IEnumerable<ThermocycleCalibrationCommand?> calibrations = _thermoCyclerModules.Select(t =>
            _commandContainer.GetCommand<ThermocycleCalibrationCommand>(t.Name)
        );

        foreach (var calibration in calibrations.Where(c => c != null))
        {
            awaitingCancellations.Add(calibration!.Cancel());
        }

        IEnumerable<ThermocycleAdjustmentCommand?> adjustments = _thermoCyclerModules.Select(t =>
            _commandContainer.GetCommand<ThermocycleAdjustmentCommand>(t.Name)
        );


        foreach (var adjustment in adjustments!.Where(c => c != null))
        {
            awaitingCancellations.Add(adjustment!.Cancel());
        }

        // If any Cancel task faults, WhenAll rethrows and the Success below is not reached.
        await Task.WhenAll(awaitingCancellations.ToArray());

        return ServiceResponseCode.Success;
    }

    #endregion
    #region Unclamp Cycler

    /// <summary>
    /// Unclamps a cycler only while it is booked by the calibration command registered for it. It
    /// returns the clamper command's error code in that case and ThermoCyclerModuleBusyException
    /// otherwise.
    /// </summary>
    public async Task<ServiceResponseCode> UnClampCyclerAsync(string moduleName)
    {
        // FirstOrDefault is used here so an unknown name returns a response code instead of
        // throwing.
        var selectedModule = _thermoCyclerModules.FirstOrDefault(m => m.Name == moduleName);
        if (selectedModule is null)
        {
            return ServiceResponseCode.ThermoCyclerModuleNotInitializedException;
        }

        if (!ValidationHelper.IsModuleHealthy(selectedModule, out var errorCode))
        {
            return errorCode;
        }

        // The modules lock is held across the booking comparison and the awaited clamper run, so
        // the booking cannot change between the check and the unclamp.
        using (_hardwareInfo.ModulesLock.Lock())
        {
            var thermocycleCalibrationCommand = _commandContainer.GetCommand<ThermocycleCalibrationCommand>(moduleName);

            if (selectedModule.BookedBy == thermocycleCalibrationCommand)
            {
                // The clamper is built with false on this unclamp path and run directly against
                // the module, not through the command container.
                var clampCommand = new ClamperCommand(selectedModule, false, _logger);
                await clampCommand.RunAsync();

                return clampCommand.ErrorCode;
            }
        }

        return ServiceResponseCode.ThermoCyclerModuleBusyException;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Rejects null, empty or whitespace-only names with ArgumentException before any module
    /// lookup.
    /// </summary>
    private static void ThrowIfNoModuleName(string moduleName)
    {
        if (string.IsNullOrWhiteSpace(moduleName))
        {
            throw new ArgumentException("Name of the thermocycler is required.");
        }
    }

    #endregion
}
