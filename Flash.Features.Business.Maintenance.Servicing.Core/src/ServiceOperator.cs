/*
 * Runs maintenance actions against instrument modules. Before each action it clears errors on, and
 * homes, every module the action touches, and only then invokes the action through one of the
 * injected calibration, servicing or helper services. Public methods resolve module names through
 * GetModule, collect the modules involved, and pass a delegate plus those modules to
 * RunWithFaultCleaningAndHoming or its async twin. Both wrappers share ClearAndHomeInternal. The
 * action's own result, whether a response code or a position, is returned unchanged.
 */
using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.DataModel.Service;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Flash.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Flash.Features.Business.Maintenance.Servicing.Core;

public sealed class ServiceOperator : IServiceOperator
{
    private readonly IHardwareInfo _hardwareInfo;
    private readonly IHandToModuleCalibrationService _gripperCalibration;
    private readonly IImagerCalibrationService _imagerCalibration;
    private readonly IServiceOperatorHelper _serviceOperatorHelper;
    private readonly IPrimerRollerServicingService _primeServicing;
    private readonly IThermocyclerServicingService _thermocyclerServicing;
    private readonly IErrorClearingService _errorClearingService;

    public ServiceOperator(
        IHardwareInfo hardwareInfo,
        IHandToModuleCalibrationService gripperCalibration,
        IImagerCalibrationService imagerCalibration,
        IServiceOperatorHelper serviceOperatorHelper,
        IPrimerRollerServicingService primeServicing,
        IThermocyclerServicingService thermocyclerServicing,
        IErrorClearingService errorClearingService)
    {
        _gripperCalibration = gripperCalibration;
        _imagerCalibration = imagerCalibration;
        _hardwareInfo = hardwareInfo;
        _serviceOperatorHelper = serviceOperatorHelper;
        _primeServicing = primeServicing;
        _thermocyclerServicing = thermocyclerServicing;
        _errorClearingService = errorClearingService;
    }

    public ServiceResponseCode RunSequence(string moduleName, string sequenceName)
    {
        var module = GetModule(moduleName);

        // A name that matches no module leaves module null, so the clear-and-home step throws
        // NotSupportedException before the sequence handler is reached.
        return RunWithFaultCleaningAndHoming(() => _serviceOperatorHelper.RunSequenceHandler(module, sequenceName), module);
    }

    public ServiceResponseCode ChangeFilters(string ledFilter, string cameraFilter)
    {
        return RunWithFaultCleaningAndHoming(() => _imagerCalibration.ChangeFilter(ledFilter, cameraFilter),
            _hardwareInfo.ImagerModule
        );
    }

    public ServiceResponseCode EjectRetractDrawer(string moduleName)
    {
        var module = GetModule(moduleName);
        // The module is resolved case-insensitively here only for clearing and homing; the helper
        // receives the raw name and looks the drawer up again by exact match.
        return RunWithFaultCleaningAndHoming(() => _serviceOperatorHelper.EjectRetractDrawerHandler(moduleName), module);
    }

    public ServiceResponseCode HomeDrawer(string moduleName)
    {
        var module = GetModule(moduleName);
        return RunWithFaultCleaningAndHoming(() => _serviceOperatorHelper.HomeDrawerHandler(moduleName), module);
    }

    public ServiceResponseCode ClampModule(string moduleName)
    {
        var module = GetModule(moduleName);
        return RunWithFaultCleaningAndHoming(() => _gripperCalibration.ClampModule(moduleName), module);
    }

    public ServiceResponseCode UnClampModule(string moduleName)
    {
        var module = GetModule(moduleName);
        return RunWithFaultCleaningAndHoming(() => _gripperCalibration.UnClampModule(moduleName), module);
    }

    public ServiceResponseCode MoveHand(Coordinates position, bool sequentialAxisMove)
    {
        return RunWithFaultCleaningAndHoming(() => _serviceOperatorHelper.MoveHandHandler(position, sequentialAxisMove),
            _hardwareInfo.HandModule
        );
    }

    /// <summary>
    /// Unlike the other actions, scanning calls the helper directly with no clear-and-home step,
    /// and a scanner exception rethrown by the helper reaches the caller.
    /// </summary>
    public string[] ScanBarcodes()
    {
        return _serviceOperatorHelper.ScanBarcodeHandler();
    }

    public ServiceResponseCode ScanAll()
    {
        // The hand comes first, so it is cleared and homed before each drawer, and the drawers
        // follow in the order DrawerModules lists them.
        var modules = (new IModule[] { _hardwareInfo.HandModule }).Concat(_hardwareInfo.DrawerModules).ToArray();
        // The per-drawer barcode results from the helper are discarded; only its response code is
        // returned.
        return RunWithFaultCleaningAndHoming(() => _serviceOperatorHelper.ScanAll(out _), modules);
    }

    public ServiceResponseCode MovePlateToPrimer(string barcode)
    {
        return RunWithFaultCleaningAndHoming(() => _primeServicing.MovePlateToPrimer(barcode), _hardwareInfo.HandModule,
            _hardwareInfo.PrimerRollerModule
        );
    }

    public async Task<ServiceResponseCode> MovePlateToCyclerAsync(string barcode, string moduleName)
    {
        var module = GetModule(moduleName);
        // Clearing and homing run before the cycler delegate is invoked, so a missing module fails
        // the call before the cycler task is started.
        return await RunWithFaultCleaningAndHomingAsync(()
                => _thermocyclerServicing.MovePlateToCyclerAsync(barcode, moduleName), _hardwareInfo.HandModule,
            module
        );
    }

    public ServiceResponseCode MovePlateToImager(string barcode)
    {
        // Every thermocycler is cleared and homed first, then the hand, then the imager, following
        // the order of this array.
        var modules = _hardwareInfo.ThermoCyclerModules.Concat<IModule>(new IModule[] { _hardwareInfo.HandModule })
            .Concat(new IModule[] { _hardwareInfo.ImagerModule }).ToArray();

        return RunWithFaultCleaningAndHoming(() => _imagerCalibration.MovePlateToImager(barcode), modules);
    }

    public ServiceResponseCode ReturnPlateFromImager(string barcode)
    {
        return RunWithFaultCleaningAndHoming(() => _imagerCalibration.ReturnPlateFromImager(barcode),
            _hardwareInfo.HandModule, _hardwareInfo.ImagerModule
        );
    }

    public ServiceResponseCode SingleCapture(ImagerSingleCaptureData imagerSingleCaptureData)
    {
        return RunWithFaultCleaningAndHoming(() => _imagerCalibration.SingleCapture(imagerSingleCaptureData),
            _hardwareInfo.ImagerModule);
    }

    /// <summary>
    /// This uses the same clear-and-home wrapper, here carrying a Position3D result instead of a
    /// response code, since the wrapper is generic over the action's return type.
    /// </summary>
    public Position3D MoveHand(MicroplatePos microplatePos)
    {
        return RunWithFaultCleaningAndHoming(() => _imagerCalibration.MoveHand(microplatePos), _hardwareInfo.HandModule,
            _hardwareInfo.ImagerModule);
    }

    /// <summary>
    /// Returns null when no module name matches ignoring case; SingleOrDefault throws
    /// InvalidOperationException if two or more modules match, for example names differing only in
    /// case.
    /// </summary>
    private IModule? GetModule(string moduleName)
    {
        return _hardwareInfo.AllModules.SingleOrDefault(m =>
            m.Name.Equals(moduleName, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Modules are cleared and homed in the order given before the action runs; if clearing any
    /// module throws, the action is never invoked.
    /// </summary>
    private T RunWithFaultCleaningAndHoming<T>(Func<T> function, params IModule[] modules)
    {
        ClearAndHomeInternal<T>(modules);

        return function.Invoke();
    }

    private async Task<T> RunWithFaultCleaningAndHomingAsync<T>(Func<Task<T>> function, params IModule[] modules)
    {
        ClearAndHomeInternal<T>(modules);

        return await function.Invoke();
    }

    private void ClearAndHomeInternal<T>(IModule[] modules)
    {
        // The whole array is checked before any module is touched, so a single null entry, such as
        // an unresolved name, stops the call with no module cleared or homed.
        if (modules == null || !modules.Any() || modules.Any(m => m == null))
        {
            throw new NotSupportedException("Module does not exist.");
        }

        foreach (var module in modules)
        {
            _errorClearingService.ClearErrorsAndHome(module);
        }
    }
}
