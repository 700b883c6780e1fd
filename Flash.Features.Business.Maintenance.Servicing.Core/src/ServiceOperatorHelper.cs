/*
 * Performs the hardware-level work behind the servicing actions: running named module sequences,
 * ejecting, retracting and homing drawers, moving the hand, and scanning barcodes. Sequence runs
 * and hand moves log hardware exceptions and turn them into ServiceResponseCode values, while the
 * two scan methods log and rethrow. Drawer eject and retract keeps a flag in the shared memory
 * cache for the duration of the call and publishes its result on the message bus. The full scan
 * resets the barcode tracker for every drawer slot, then rescans each drawer with a scan command
 * run to completion.
 */
using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.DataModel.Service;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ScanBarcodeCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.Business.PlateProcessing.Operator.Operator;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Drawer;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Features.LowLevel.Logging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.Module.Common.States;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Microsoft.Extensions.Caching.Memory;
using Talbetra.Flash.Common.Logger;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Flash.Features.Business.Maintenance.Servicing.Core;

public class ServiceOperatorHelper : IServiceOperatorHelper
{
    private readonly ICSWLogger _logger;
    /// <summary>
    /// Memory-cache key of the flag that is present only while EjectRetractDrawerHandler is
    /// running.
    /// </summary>
    private const string CSW_BUTTON_DRAWER_PRESSED_ON_UI = "CswButtonDrawerPressedOnUi";
    private readonly IMemoryCache _memoryCache;
    private readonly IHardwareInfo _hardwareInfo;
    private readonly ICacheService _cacheService;
    private readonly IDrawerService _drawerService;
    private readonly INormalOperator _normalOperator;
    private readonly IBarcodesTracker _barcodesTracker;
    private readonly IDrawerInitializer _drawerInitializer;

    public ServiceOperatorHelper(
        IMemoryCache memoryCache,
        IHardwareInfo hardwareInfo,
        ICacheService cacheService,
        IDrawerService drawerService,
        INormalOperator normalOperator,
        IBarcodesTracker barcodesTracker,
        IDrawerInitializer drawerInitializer,
        ICSWLogger logger)
    {
        _logger = logger;
        _memoryCache = memoryCache;
        _hardwareInfo = hardwareInfo;
        _cacheService = cacheService;
        _drawerService = drawerService;
        _normalOperator = normalOperator;
        _barcodesTracker = barcodesTracker;
        _drawerInitializer = drawerInitializer;
    }

    public ServiceResponseCode RunSequenceHandler(IModule module, string sequenceName)
    {
        if (module == null)
        {
            throw new NotSupportedException("Module does not exist.");
        }

        // Only modules implementing IModuleWithSequence can run named sequences; any other module
        // throws rather than returning a code.
        if (module is not IModuleWithSequence moduleWithSequence)
        {
            throw new NotSupportedException(module.Name + " does not support sequence " + sequenceName);
        }



        try
        {
            moduleWithSequence.RunSequence(sequenceName);
        }
        catch (Exception e)
        {
            // Any failure inside the sequence is reported as UnhandledModuleError, and the same
            // code is set as the module's fault before returning.
            var responseCode = ServiceResponseCode.UnhandledModuleError;
            _logger.LogException($"Exception occurred during sequence run. Response code: {responseCode}", e);

            moduleWithSequence.SetFault(responseCode);
            return responseCode;
        }

        return ServiceResponseCode.NoError;
    }

    public ServiceResponseCode EjectRetractDrawerHandler(string moduleName)
    {
        // The flag is set before the drawer lookup so it covers the whole call; the finally
        // removes it even when Single finds no drawer with this exact name or the drawer service
        // throws.
        _memoryCache.Set<bool>(CSW_BUTTON_DRAWER_PRESSED_ON_UI, true);

        try
        {
            var drawer = _hardwareInfo.DrawerModules.Single(dw => dw.Name == moduleName);

            var result = _drawerService.EjectOrRetractDrawer(drawer);

            // The full result object is published as a payload event, while the caller receives
            // only its Status.
            RedbusMessageBus.Instance.EventBus.Publish(new Redbus.Events.PayloadEvent<EjectRetractCompletedResponse>(result));

            return result.Status;
        }
        finally
        {
            _memoryCache.Remove(CSW_BUTTON_DRAWER_PRESSED_ON_UI);
        }
    }

    public ServiceResponseCode HomeDrawerHandler(string moduleName)
    {
        // This is an exact, case-sensitive name match; Single throws when no drawer, or more than
        // one drawer, has this name.
        var drawer = _hardwareInfo.DrawerModules.Single(dw => dw.Name == moduleName);

        var result = _drawerService.HomeDrawer(drawer);
        return result.Status;
    }

    public ServiceResponseCode MoveHandHandler(Coordinates position, bool sequentialAxisMove)
    {
        // An empty coordinate set is rejected before any hardware state is checked.
        if (position.Axes.Count < 1)
        {
            return ServiceResponseCode.InvalidArgument;
        }

        // The hand must be Idle; any other state returns HomingAxisRequired without moving. When
        // called through ServiceOperator, the hand has just been cleared and homed.
        if (_hardwareInfo.HandModule.CurrentState != ModuleState.Idle)
        {
            return ServiceResponseCode.HomingAxisRequired;
        }

        try
        {
            // Clamp target position of hand with safety positions as well.
            var clampedPosition = _hardwareInfo.HandModule.ClampTargetPosition(position);

            // Move hand to calculated position.
            _hardwareInfo.HandModule.MoveTo(clampedPosition, sequentialAxisMove);
        }
        catch (ServiceResponseException serviceResponseException)
        {
            // A ServiceResponseException carries its own code, which is passed through to the
            // caller; any other exception is mapped to UnknownError below.
            _logger.LogException($"Exception occurred during hand moving. Response code: {serviceResponseException.ResponseCode}.", serviceResponseException);
            return serviceResponseException.ResponseCode;
        }
        catch (Exception exception)
        {
            _logger.LogException("Unknown error occurred during hand moving.", exception);
            return ServiceResponseCode.UnknownError;
        }

        return ServiceResponseCode.NoError;
    }

    public string[] ScanBarcodeHandler()
    {
        try
        {
            // The scanner fills barcodes through an out parameter. Exceptions are logged and
            // rethrown with a bare throw, which keeps the original stack trace.
            _hardwareInfo.BarcodeScannerModule.Scan(out var barcodes);
            return barcodes;
        }
        catch (Exception exception)
        {
            _logger.LogException("Couldn't perform scan barcode operation.", exception);
            throw;
        }
    }

    public ServiceResponseCode ScanAll(out IReadOnlyDictionary<string, IReadOnlyList<ScanBarcodeResult>> scannedBarcodes)
    {
        try
        {
            // A faulted scanner short-circuits with its own error code and an empty dictionary, so
            // the out parameter is assigned on every returning path.
            if (_hardwareInfo.BarcodeScannerModule.IsFaulted)
            {
                scannedBarcodes = ImmutableDictionary<string, IReadOnlyList<ScanBarcodeResult>>.Empty;
                return _hardwareInfo.BarcodeScannerModule.ErrorCode;
            }

            var scannedBarcodeResult =
                new Dictionary<string, IReadOnlyList<ScanBarcodeResult>>(_hardwareInfo.DrawerModules.Length);
            foreach (var drawer in _hardwareInfo.DrawerModules)
            {
                for (var slotIt = 0; slotIt < drawer.SlotCount; slotIt++)
                {
                    // Every slot of the drawer is reset to an empty barcode in the tracker before
                    // scanning, so values from an earlier scan are cleared before this one runs.
                    _barcodesTracker.SetPlateBarcodeAt(drawer.ID, slotIt, string.Empty);
                }

                // The slot mask selects every slot: a drawer with 3 slots gives {true, true,
                // true}.
                var scanBarcodeTask = new ScanBarcodeTask(drawer.ID, Enumerable.Repeat(true, drawer.SlotCount).ToArray())
                {
                    IsCheckingDrawerState = true
                };
                var scanBarcodeCommand = new ScanBarcodeCommand(_hardwareInfo.HandModule,
                        _hardwareInfo.BarcodeScannerModule, scanBarcodeTask, drawer,
                        _normalOperator, _barcodesTracker, _cacheService, _logger);

                // The method blocks on the asynchronous command until it finishes, so drawers are
                // scanned one after another and this method stays synchronous.
                scanBarcodeCommand.RunAsync().GetAwaiter().GetResult();

                // Results are keyed by drawer Name; a later drawer with the same name would
                // overwrite an earlier entry.
                scannedBarcodeResult[drawer.Name] = scanBarcodeCommand.CommandTask.Result;
            }

            scannedBarcodes = scannedBarcodeResult;
            return ServiceResponseCode.NoError;
        }
        catch (Exception exception)
        {
            // A failure in any drawer ends the whole scan, and results gathered for earlier
            // drawers are not returned.
            _logger.LogException("Couldn't perform scan all barcodes operation.", exception);
            throw;
        }
    }
}
