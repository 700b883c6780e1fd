/*
 * Clears module faults in two modes. One mode clears and homes faulted modules, homes drawers,
 * returns plates to storage and rescans barcodes, all without a restart. The other mode only
 * clears faults and then publishes a rebooting event. Both modes set an in-progress flag in the
 * memory cache, checking and setting it under a static lock so that a second caller is turned away
 * while a run is active. The no-restart mode runs its stages in a fixed order, reports each stage
 * to the progress notifier, and stops at the first failed stage with retry prompts. It refuses to
 * start when any module carries an error code from a fixed list, and reports those modules as
 * uncleared instead.
 */
using Talbetra.Flash.Common.Logger;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Microsoft.Extensions.Caching.Memory;
using Flash.Module.Imager;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Module.BarcodeScanner.Abstractions;
using Polly;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto.Enums;
using Flash.Features.Business.Maintenance.Servicing.Core;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Core;

/// <summary>
/// Holds no per-call state apart from the cache flag, so concurrency between calls is governed only
/// by that flag and the static lock.
/// </summary>
public class ErrorClearingRequestHandler : IErrorClearingRequestHandler
{
    /// <summary>
    /// Cache key whose boolean value marks a clearing run as active; a missing key counts as not
    /// active.
    /// </summary>
    private const string CLEARING_ERRORS_IN_PROGRESS = "CLEARING_ERRORS_IN_PROGRESS";
    /// <summary>
    /// Static, so it is shared by every instance in the process. It only makes the check-and-set of
    /// the cache flag atomic; the clearing work itself runs outside the lock.
    /// </summary>
    private static readonly object _clearingLock = new object();

    private readonly ICSWLogger _logger;
    private readonly IErrorClearingProgressNotifier _errorClearingProgressNotifier;
    /// <summary>
    /// Excludes the hand, because the hand is cleared first and separately in
    /// ClearAllErrorsAndHome.
    /// </summary>
    private readonly List<IModule> _availableModulesWithoutHand;
    private readonly IPlateReturn _plateReturn;
    private readonly IHardwareInfo _hardwareInfo;
    private readonly IErrorClearingService _errorClearingService;
    private readonly IServiceOperatorHelper _serviceOperatorHelper;
    private readonly IInstrumentRecovery _instrumentRecovery;
    private readonly IMemoryCache _memoryCache;

    /// <summary>
    /// Any module whose current ErrorCode equals one of these makes ShouldPerformRestart true,
    /// which blocks the no-restart path.
    /// </summary>
    private readonly IList<ServiceResponseCode> _errorsToPerformReinitialization = new List<ServiceResponseCode>()
    {
        ServiceResponseCode.PlasmaCleanerChannel1Error, // 199
        ServiceResponseCode.PlasmaCleanerChannel2Error, // 299
        ServiceResponseCode.PlasmaCleanerChannel3Error, // 399
        ServiceResponseCode.PlasmaCleanerChannel4Error, // 499
        ServiceResponseCode.SealerError,                // 699
        ServiceResponseCode.DrawerModuleError           // 129
    };

    public ErrorClearingRequestHandler(ICSWLogger cswLogger,
        IErrorClearingProgressNotifier errorClearingProgressNotifier,
        IPlateReturn plateReturn,
        IHardwareInfo hardwareInfo,
        IErrorClearingService errorClearingService,
        IServiceOperatorHelper serviceOperatorHelper,
        IInstrumentRecovery instrumentRecovery,
        IMemoryCache memoryCache)
    {
        _logger = cswLogger;
        _errorClearingProgressNotifier = errorClearingProgressNotifier;
        _plateReturn = plateReturn;
        _hardwareInfo = hardwareInfo;
        _errorClearingService = errorClearingService;
        _serviceOperatorHelper = serviceOperatorHelper;
        _instrumentRecovery = instrumentRecovery;
        _memoryCache = memoryCache;

        // Built once here: AddRange copies the thermocycler and drawer references present at
        // construction, so later changes to those collections in hardwareInfo are not seen by this
        // list.
        _availableModulesWithoutHand = new List<IModule>()
        {
            hardwareInfo.PrimerRollerModule,
            hardwareInfo.ImagerModule,
            hardwareInfo.BarcodeScannerModule
        };

        _availableModulesWithoutHand.AddRange(hardwareInfo.ThermoCyclerModules);
        _availableModulesWithoutHand.AddRange(hardwareInfo.DrawerModules);
    }

    /// <summary>
    /// Returns early with success when nothing is faulted, and with failure when another run is
    /// active or a restart is needed. Otherwise the result of each stage is folded into the DTO
    /// through `with` copies.
    /// </summary>
    public ErrorsClearingDto ClearAllModulesErrorsWithoutRestart()
    {
        // Checked before taking the lock, so a call with no faults never touches the in-progress
        // flag.
        if (!HasAnyErrors())
        {
            _logger.LogInfo("Modules doesn't have any errors therefore error clearing won't be performed.");
            return new ErrorsClearingDto(new List<ModuleError>(), new List<ModuleError>(), null, null, true);
        }

        lock (_clearingLock)
        {
            // Turning the caller away here leaves the flag untouched, so the active run still owns
            // it.
            if (_memoryCache.TryGetValue(CLEARING_ERRORS_IN_PROGRESS, out bool isInProgress) && isInProgress)
            {
                _logger.LogInfo("Another clearing errors process is in progress.");
                return new ErrorsClearingDto(new List<ModuleError>(), new List<ModuleError>(), null, null, false);
            }

            // handle restart required
            if (ShouldPerformRestart())
            {
                _logger.LogWarn("Modules require IfLib reinitialization. Instrument restart is required.");

                // Returns before the flag is set, so this path needs no reset. Every faulted
                // module is reported as uncleared, not only the ones with restart-level codes.
                var faultedModules = _hardwareInfo.AllModules.Where(m => m.IsFaulted);
                var uncleardError = faultedModules.Select(module => new ModuleError(module.Name, (int) module.ErrorCode)).ToList();

                return new ErrorsClearingDto(new List<ModuleError>(), uncleardError, null, null, false);
            }

            _logger.LogInfo("Error clearing for all modules triggered.");
        
            // From here on, each return in this method sets the flag back to false.
            _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, true);
        }

        ErrorsClearingDto errorsClearingResult;
        try
        {
            // Resets the flag and rethrows, so the caller still sees the exception but a later
            // call is not locked out.
            errorsClearingResult = ClearAllErrorsAndHome();
        }
        catch
        {
            _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);
            throw;
        }

        // The plate and barcode stages will not run, so both of their prompts switch straight to
        // retry and all three success flags are forced false.
        if (!errorsClearingResult.ClearingSuccessful)
        {
            _errorClearingProgressNotifier.NotifyBarcodeScanningProgress(ErrorClearingState.DISPLAY_RETRY_PROMPT);
            _errorClearingProgressNotifier.NotifyPlateStoringProgress(ErrorClearingState.DISPLAY_RETRY_PROMPT);
            _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);
            return errorsClearingResult with
            {
                ClearingSuccessful = false,
                EscapingPlatesSuccessful = false,
                ScanningBarcodesSuccessful = false
            };
        }
        
        _errorClearingProgressNotifier.NotifyPlateStoringProgress(ErrorClearingState.IN_PROGRESS);
        _logger.LogInfo("Successfully cleared all errors. Returning plates to the drawer if needed.");
        
        try
        {
            // Drawers are homed before plates are returned; faulted drawers are skipped, and any
            // exception from homing lands in the catch below as a plate-return failure.
            HomeDrawersIfPossible();
            
            var responseCode = _plateReturn.ReturnPlatesToStorage();

            if (responseCode == ServiceResponseCode.Ok)
            {
                _errorClearingProgressNotifier.NotifyPlateStoringProgress(ErrorClearingState.SUCCESSFUL);
                errorsClearingResult = errorsClearingResult with {EscapingPlatesSuccessful = true};
            }
            else
            {
                // For this code only, the hand is faulted with the return code, added to the
                // result's uncleared list, and the recovery logic is told the drawer is full.
                // Other non-Ok codes just fail the stage.
                if (responseCode == ServiceResponseCode.UnableToMovePlateIntoTheImager)
                {
                    _hardwareInfo.HandModule.SetFault(responseCode);
                    errorsClearingResult.ModulesWithUnclearedErrors.Add(new ModuleError(_hardwareInfo.HandModule.Name, (int) responseCode));
                    _instrumentRecovery.SetDrawerIsFull();
                }
                 
                _logger.LogWarn($"Escaping plates failed with error code: {responseCode}");
                _errorClearingProgressNotifier.NotifyPlateStoringProgress(ErrorClearingState.DISPLAY_RETRY_PROMPT);
                _errorClearingProgressNotifier.NotifyBarcodeScanningProgress(ErrorClearingState.DISPLAY_RETRY_PROMPT);
                _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);
                return errorsClearingResult with { ClearingSuccessful = false, EscapingPlatesSuccessful = false, ScanningBarcodesSuccessful = false };
            }
        }
        catch (Exception e)
        {
            _logger.LogException("Cannot perform escape plate action", e);
            _errorClearingProgressNotifier.NotifyPlateStoringProgress(ErrorClearingState.DISPLAY_RETRY_PROMPT);
            _errorClearingProgressNotifier.NotifyBarcodeScanningProgress(ErrorClearingState.DISPLAY_RETRY_PROMPT);
            _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);
            return errorsClearingResult with { ClearingSuccessful = false, EscapingPlatesSuccessful = false, ScanningBarcodesSuccessful = false };
        }

        _errorClearingProgressNotifier.NotifyBarcodeScanningProgress(ErrorClearingState.IN_PROGRESS);

        _logger.LogInfo("Scanning plate barcodes.");
        try
        {
            // scannedBarcodes maps a drawer name to its per-slot scan results and is read by
            // UpdatePlatePresentnessForDrawers.
            var response = _serviceOperatorHelper.ScanAll(out var scannedBarcodes);
            
            if (response == ServiceResponseCode.Ok)
            {
                _errorClearingProgressNotifier.NotifyBarcodeScanningProgress(ErrorClearingState.SUCCESSFUL);
            
                _logger.LogInfo("Resetting instrument recovery state.");

                // Recovery state is reset only once plates are stored and the barcodes were
                // scanned successfully.
                _instrumentRecovery.ResetRecoveryStateData();

                // An exception from here (for example, a slot index outside a drawer's SlotCount)
                // is caught below as a scan failure, even though the recovery state has already
                // been reset.
                UpdatePlatePresentnessForDrawers(scannedBarcodes);

                errorsClearingResult = errorsClearingResult with { ScanningBarcodesSuccessful = true };
            }
            else
            {
                _logger.LogWarn($"Scanning barcodes failed with error code: {response}");
                _errorClearingProgressNotifier.NotifyBarcodeScanningProgress(ErrorClearingState.DISPLAY_RETRY_PROMPT);
                _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);
                
                // EscapingPlatesSuccessful is left as true here, because plate return finished
                // before scanning failed.
                return errorsClearingResult with { ClearingSuccessful = false ,ScanningBarcodesSuccessful = false};
            }
        }
        catch (Exception e)
        {
            _logger.LogException("Cannot perform scan barcodes action", e);
            _errorClearingProgressNotifier.NotifyBarcodeScanningProgress(ErrorClearingState.DISPLAY_RETRY_PROMPT);
            _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);
            return errorsClearingResult with { ClearingSuccessful = false, ScanningBarcodesSuccessful = false };
        }

        _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);

        return errorsClearingResult;
    }

    /// <summary>
    /// Drawers with no entry in the scan results keep their current recognition data. Example:
    /// SlotCount 4 with results {slot 1: Ok, "A"} and {slot 3: error} gives [null, true, null,
    /// null].
    /// </summary>
    private void UpdatePlatePresentnessForDrawers(IReadOnlyDictionary<string, IReadOnlyList<ScanBarcodeResult>> scannedBarcodes)
    {
        foreach (var drawer in _hardwareInfo.DrawerModules)
        {
            var scannedBarcodesForDrawer = scannedBarcodes.GetValueOrDefault(drawer.Name);

            if (scannedBarcodesForDrawer is null)
            {
                continue;
            }

            // Slots without a recognised barcode stay null rather than false, because nothing
            // below writes false.
            bool?[] holderPresentAndBarcodeRecognized = new bool?[drawer.SlotCount];

            foreach (var result in scannedBarcodesForDrawer)
            {
                if (result.ErrorCode == ServiceResponseCode.Ok && !string.IsNullOrEmpty(result.Barcode))
                {
                    // DrawerSlot is used directly as a zero-based index into the array.
                    holderPresentAndBarcodeRecognized[result.DrawerSlot] = true;
                }
            }

            drawer.SetPlateRecognitionInSlots(holderPresentAndBarcodeRecognized.ToList());
        }
    }

    /// <summary>
    /// Restart mode: clears faults with no homing, plate return or scanning, then announces the
    /// reboot. Any exception is reported through the notifier and returned as a failure, not
    /// rethrown.
    /// </summary>
    public ErrorsClearingDto ClearAllModulesErrors()
    {
        IList<ModuleError> unclearedErrors = new List<ModuleError>();

        if (!HasAnyErrors())
        {
            _logger.LogInfo("Modules doesn't have any errors therefore error clearing won't be performed.");
            return new ErrorsClearingDto(new List<ModuleError>(), new List<ModuleError>(), null, null, true);
        }
        
        lock (_clearingLock)
        {
            if (_memoryCache.TryGetValue(CLEARING_ERRORS_IN_PROGRESS, out bool isInProgress) && isInProgress)
            {
                _logger.LogInfo("Another clearing errors process is in progress.");
                return new ErrorsClearingDto(new List<ModuleError>(), new List<ModuleError>(), null, null, false);
            }

            _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, true);
        }

        try
        {
            // The reboot event is published only after every fault was cleared without an
            // exception.
            unclearedErrors = ClearAllErrorsWithoutHoming();
            RedbusMessageBus.Instance.EventBus.Publish(new Redbus.Events.PayloadEvent<Flash.DataModel.EventArguments.InstrumentIsRebootingEventArgs>(new Flash.DataModel.EventArguments.InstrumentIsRebootingEventArgs (true)));
        }
        catch (InvalidOperationException e)
        {
            _logger.LogError(e.Message, e);
            _errorClearingProgressNotifier.NotifyErrorClearingWithRestartException();
            _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);
            return new ErrorsClearingDto(unclearedErrors, new List<ModuleError>(), null, null, false);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message, e);
            _errorClearingProgressNotifier.NotifyErrorClearingWithRestartException();
            _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);
            return new ErrorsClearingDto(unclearedErrors, new List<ModuleError>(), null, null, false);
        }

        _memoryCache.Set(CLEARING_ERRORS_IN_PROGRESS, false);

        return new ErrorsClearingDto(unclearedErrors, new List<ModuleError>(), null, null, true);
    }

    /// <summary>
    /// Only the restart-code list is consulted here; modules with other faults still count as
    /// clearable.
    /// </summary>
    public bool CanBeClearedWithoutRestart()
    {
        var shouldModuleBeRestartedToClearError = ShouldPerformRestart();
        
        return !shouldModuleBeRestartedToClearError;
    }

    /// <summary>
    /// Each module gets up to two ClearErrorsAndHome calls, with waitTimeInSeconds between them.
    /// The hand is always attempted, even when the thermocycler fails. Example: with the default
    /// 10, two failures on both modules add about 20 s of waiting and then return EnumMotorTimeout.
    /// This method does not use the lock or the in-progress flag.
    /// </summary>
    public ServiceResponseCode ClearThermocyclerCalibrationErrors(ITCModule thermocyclerModule, int waitTimeInSeconds = 10)
    {
        var handModule = _hardwareInfo.HandModule;

        var retryPolicy = Policy
            .HandleResult<bool>(result => !result)
            .WaitAndRetry(1, _ =>
                {
                    _logger.LogWarn("Retry attempt for clearing "+thermocyclerModule.Name+" calibration errors.");
                    return TimeSpan.FromSeconds(waitTimeInSeconds);
                }
            );

        var thermocyclerClearingErrorAndHomeSucceeded = retryPolicy.Execute(() => _errorClearingService.ClearErrorsAndHome(thermocyclerModule));
        var handClearingErrorsAndHomeSucceeded = retryPolicy.Execute(() => _errorClearingService.ClearErrorsAndHome(handModule));

        if (!thermocyclerClearingErrorAndHomeSucceeded || !handClearingErrorsAndHomeSucceeded)
        {
            _errorClearingProgressNotifier.NotifyErrorClearingWithRestartException();
            return ServiceResponseCode.EnumMotorTimeout;
        }

        return ServiceResponseCode.Ok;
    }

    private bool HasAnyErrors()
    {
        // Unlike GetModulesWithErrors, this counts any drawer with a non-Ok slot, faulted or not.
        var modulesHasErrors = _availableModulesWithoutHand.Any(m => m.IsFaulted) || _hardwareInfo.HandModule.IsFaulted;
        var hasDrawerModuleLoadedHolders = false;

        foreach (var drawerModule in _hardwareInfo.DrawerModules)
        {
            if (drawerModule.Slots.Any(s => s.Status != ServiceResponseCode.Ok))
            {
                hasDrawerModuleLoadedHolders = true;
                break;
            }
        }

        return modulesHasErrors || hasDrawerModuleLoadedHolders;
    }

    private bool ShouldPerformRestart()
    {
        // Looks at AllModules, so it can include modules that are not in
        // _availableModulesWithoutHand.
        return _hardwareInfo.AllModules.Any(module => _errorsToPerformReinitialization.Any(e => e == module.ErrorCode));
    }

    /// <summary>
    /// Retry(retryAttempts) adds that many immediate repeats after a false result, so the default
    /// of 1 gives at most two calls with no delay.
    /// </summary>
    private bool ClearModuleErrorsAndHomeWithRetry(IModule module, int retryAttempts = 1)
    {
        var retryPolicy = Policy
            .HandleResult<bool>(result => result == false)
            .Retry(retryAttempts);

        return retryPolicy.Execute(() => _errorClearingService.ClearErrorsAndHome(module));
    }

    /// <summary>
    /// Cleared and uncleared lists are filled in place by ClearModuleErrorAndNotify. Overall
    /// success is taken from the live IsFaulted state of AllModules, not from the uncleared list,
    /// so a fault on any other module also makes the result unsuccessful.
    /// </summary>
    private ErrorsClearingDto ClearAllErrorsAndHome()
    {
        IList<ModuleError> unclearedErrors = new List<ModuleError>();
        IList<ModuleError> clearedErrors = new List<ModuleError>();

        _errorClearingProgressNotifier.NotifyErrorClearingStart(_hardwareInfo);

        var handModule = _hardwareInfo.HandModule;

        if (handModule.IsFaulted)
        {
            ClearModuleErrorAndNotify(handModule, clearedErrors, unclearedErrors);
        }

        foreach (var module in GetModulesWithErrors(_availableModulesWithoutHand))
        {
            ClearModuleErrorAndNotify(module, clearedErrors, unclearedErrors);
        }

        bool didSucceedClearingAllMoulesAndHome = !_hardwareInfo.AllModules.Any(m => m.IsFaulted);
        return new ErrorsClearingDto(clearedErrors, unclearedErrors, null, null, didSucceedClearingAllMoulesAndHome);
    }

    private void HomeDrawersIfPossible ()
    {
        foreach (var drawer in _hardwareInfo.DrawerModules)
        {
            if (!drawer.IsFaulted)
            {
                drawer.Home();
            }
        }
    }

    /// <summary>
    /// The ModuleError is built before clearing, so it records the error code the module had before
    /// the attempt.
    /// </summary>
    private void ClearModuleErrorAndNotify(IModule module, IList<ModuleError> clearedErrors, IList<ModuleError> unclearedErrors)
    {
        _logger.LogInfo($"Attempting to clear error {module.ErrorCode} on {module.Name}.");

        _errorClearingProgressNotifier.NotifyErrorClearingProgress(module, ErrorClearingState.IN_PROGRESS);

        var moduleError = new ModuleError(module.Name, (int) module.ErrorCode);

        if (ClearModuleErrorsAndHomeWithRetry(module))
        {
            clearedErrors.Add(moduleError);
            _logger.LogInfo($"Successfully cleared error {moduleError.ErrorCode} on {moduleError.ModuleName}.");
            _errorClearingProgressNotifier.NotifyErrorClearingProgress(module, ErrorClearingState.SUCCESSFUL);
        }
        else
        {
            unclearedErrors.Add(moduleError);
            _logger.LogError($"Failed to clear error {moduleError.ErrorCode} on {moduleError.ModuleName}.");
            _errorClearingProgressNotifier.NotifyErrorClearingProgress(module, ErrorClearingState.DISPLAY_RETRY_PROMPT);
        }
    }

    /// <summary>
    /// A faulted drawer in modules is already picked up by the first filter; drawers are added only
    /// when they are not faulted, so none is listed twice. Non-faulted drawers join only when a
    /// slot status is not Ok.
    /// </summary>
    private IList<IModule> GetModulesWithErrors(IReadOnlyList<IModule> modules)
    {
        var faultedModules = modules.Where(m => m.IsFaulted).ToList();
        var drawers = _hardwareInfo.DrawerModules.Where(d => !d.IsFaulted).ToList();

        foreach (var drawer in drawers)
        {
            if (drawer.Slots.Any(s => s.Status != ServiceResponseCode.Ok))
            {
                faultedModules.Add(drawer);
            }
        }

        return faultedModules;
    }

    /// <summary>
    /// ClearFault is called on each module without homing or checking the outcome, so each module
    /// is reported as SUCCESSFUL as soon as ClearFault returns. Any exception aborts the loop and
    /// discards the errors cleared so far.
    /// </summary>
    private IList<ModuleError> ClearAllErrorsWithoutHoming()
    {
        try
        {
            var modulesWithErrors = GetModulesWithErrors(_hardwareInfo.AllModules);
            var clearedErrors = new List<ModuleError>();

            _errorClearingProgressNotifier.NotifyErrorClearingStart(_hardwareInfo);

            foreach (var module in modulesWithErrors)
            {
                _errorClearingProgressNotifier.NotifyErrorClearingProgress(module, ErrorClearingState.IN_PROGRESS);

                var error = new ModuleError(module.Name, (int) module.ErrorCode);

                _logger.LogInfo($"Attempting to clear error {error.ErrorCode} on {error.ModuleName}.");
                
                module.ClearFault();
                
                clearedErrors.Add(error);

                _errorClearingProgressNotifier.NotifyErrorClearingProgress(module, ErrorClearingState.SUCCESSFUL);
            }

            return clearedErrors;
        }
        catch (Exception e)
        {
            // All modules must be re-initialized
            throw new InvalidOperationException("Firmware initialization failed. Instrument power off required.", e);
        }
    }
}
