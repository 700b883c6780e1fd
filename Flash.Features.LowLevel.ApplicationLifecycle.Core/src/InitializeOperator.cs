using System;
using System.IO;
using System.Threading.Tasks;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Service;
using Flash.Driver;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core
{
    /// <summary>
    /// Start-up of the instrument: starts the instrument functions library, checks the firmware against the
    /// compatibility file, then initializes every module in order (drawers first, the hand last, as it returns
    /// a plate it holds to a drawer) and returns plates left in other modules. A module whose initialization
    /// fails gets its initialization error (latched through its fault) and the others go on.
    /// </summary>
    public sealed class InitializeOperator : IInitializeOperator, IInstrumentRecovery
    {
        internal const string FIRMWARE_COMPATIBILITY_FILE = "Firmware/FlashFirmwareCompatibility.json";

        private readonly ICSWLogger _logger;
        private readonly IInstrumentFunctionLifecycleService _instrumentFunctionLifecycleService;
        private readonly IFirmwareCompatibilityChecker _firmwareCompatibilityChecker;
        private readonly IDrawerInitializer _drawerInitializer;
        private readonly IBarcodeScannerInitializer _barcodeScannerInitializer;
        private readonly IThermoCyclerInitializer _thermoCyclerInitializer;
        private readonly IPrimerRollerInitializer _primerRollerInitializer;
        private readonly IImagerInitializer _imagerInitializer;
        private readonly IHandInitializer _handInitializer;
        private readonly IPlateReturn _plateReturn;

        public InitializeOperator(
            ICSWLogger logger,
            IInstrumentFunctionLifecycleService instrumentFunctionLifecycleService,
            IFirmwareCompatibilityChecker firmwareCompatibilityChecker,
            IDrawerInitializer drawerInitializer,
            IBarcodeScannerInitializer barcodeScannerInitializer,
            IThermoCyclerInitializer thermoCyclerInitializer,
            IPrimerRollerInitializer primerRollerInitializer,
            IImagerInitializer imagerInitializer,
            IHandInitializer handInitializer,
            IPlateReturn plateReturn)
        {
            _logger = logger;
            _instrumentFunctionLifecycleService = instrumentFunctionLifecycleService;
            _firmwareCompatibilityChecker = firmwareCompatibilityChecker;
            _drawerInitializer = drawerInitializer;
            _barcodeScannerInitializer = barcodeScannerInitializer;
            _thermoCyclerInitializer = thermoCyclerInitializer;
            _primerRollerInitializer = primerRollerInitializer;
            _imagerInitializer = imagerInitializer;
            _handInitializer = handInitializer;
            _plateReturn = plateReturn;
        }

        public RecoveryStateData RecoveryStateData { get; } = new();

        public void ResetRecoveryStateData()
        {
            RecoveryStateData.DrawerOccupied = false;
            RecoveryStateData.RecoveryFailed = false;
        }

        public void SetDrawerIsFull()
        {
            RecoveryStateData.DrawerOccupied = true;
        }

        public Task<InitializeOperatorResult> Initialize() => Task.Run(InitializeModules);

        private InitializeOperatorResult InitializeModules()
        {
            var result = StartInstrumentFunctions();
            if (result == ServiceResponseCode.None)
            {
                result = CheckFirmware();
            }

            if (result != ServiceResponseCode.None)
            {
                _logger.LogError($"Instrument cannot be initialized: {result}. Every module gets its initialization error.");
                SetInitializationErrors();
                return new InitializeOperatorResult(result, 0);
            }

            foreach (var drawer in _drawerInitializer.Modules)
            {
                Run(drawer.Name, () => _drawerInitializer.PerformInitialization(drawer), () => drawer.SetFault(ServiceResponseCode.DrawerNotInitialized), ref result);
            }

            Run("BarcodeScanner", _barcodeScannerInitializer.PerformInitialization, null, ref result);

            foreach (var thermoCycler in _thermoCyclerInitializer.Modules)
            {
                Run(thermoCycler.Name, () => _thermoCyclerInitializer.PerformInitialization(thermoCycler),
                    () => thermoCycler.SetFault(ServiceResponseCode.ThermoCyclerModuleNotInitializedException), ref result);
            }

            Run("PrimerRoller", _primerRollerInitializer.PerformInitialization, _primerRollerInitializer.SetInitializationError, ref result);
            Run("Imager", _imagerInitializer.PerformInitialization, _imagerInitializer.SetInitializationError, ref result);

            var handInitialized = Run("Hand", _handInitializer.PerformInitialization, _handInitializer.SetInitializationError, ref result);
            if (handInitialized)
            {
                ReturnAbandonedPlates(ref result);
            }
            else
            {
                RecoveryStateData.RecoveryFailed = true;
            }

            Run("Drawer lights", _drawerInitializer.UpdateDrawerLight, null, ref result);

            _logger.LogInfo($"Initialization of the modules finished: {result}");
            return new InitializeOperatorResult(result, 0);
        }

        private ServiceResponseCode StartInstrumentFunctions()
        {
            try
            {
                return _instrumentFunctionLifecycleService.Initialize() ? ServiceResponseCode.None : ServiceResponseCode.ModuleInitializationFailed;
            }
            catch (Exception ex)
            {
                _logger.LogException("Starting the instrument functions failed.", ex);
                return ServiceResponseCode.ModuleInitializationFailed;
            }
        }

        private ServiceResponseCode CheckFirmware()
        {
            if (!File.Exists(FIRMWARE_COMPATIBILITY_FILE))
            {
                _logger.LogWarn($"{FIRMWARE_COMPATIBILITY_FILE} not found, firmware compatibility not checked.");
                return ServiceResponseCode.None;
            }

            try
            {
                if (_firmwareCompatibilityChecker.IsCompatible(FIRMWARE_COMPATIBILITY_FILE, out var failureCode))
                {
                    return ServiceResponseCode.None;
                }

                _logger.LogError($"Firmware compatibility check failed: {failureCode}");
                return ServiceResponseCode.FwVersionNotCompatible;
            }
            catch (Exception ex)
            {
                _logger.LogException("Firmware compatibility check failed.", ex);
                return ServiceResponseCode.FwVersionNotCompatible;
            }
        }

        private void ReturnAbandonedPlates(ref ServiceResponseCode result)
        {
            ServiceResponseCode returnResult;
            try
            {
                returnResult = _plateReturn.ReturnAbandonedPlatesToStorage();
            }
            catch (Exception ex)
            {
                _logger.LogException("Returning abandoned plates failed.", ex);
                returnResult = ServiceResponseCode.ModuleInitializationFailed;
            }

            if (returnResult == ServiceResponseCode.Success)
            {
                return;
            }

            _logger.LogError($"Returning abandoned plates failed: {returnResult}");
            RecoveryStateData.RecoveryFailed = true;
            if (returnResult == ServiceResponseCode.DrawerSlotPositionInvalid)
            {
                SetDrawerIsFull();
            }

            if (result == ServiceResponseCode.None)
            {
                result = returnResult;
            }
        }

        private bool Run(string name, Action initialize, Action setInitializationError, ref ServiceResponseCode result)
        {
            try
            {
                initialize();
                return true;
            }
            catch (Exception ex)
            {
                var code = ex is ServiceResponseException sre ? sre.ResponseCode : ServiceResponseCode.ModuleInitializationFailed;
                _logger.LogException($"Initialization of {name} failed: {code}", ex);
                setInitializationError?.Invoke();
                if (result == ServiceResponseCode.None)
                {
                    result = code;
                }

                return false;
            }
        }

        private void SetInitializationErrors()
        {
            _drawerInitializer.SetInitializationError();
            _thermoCyclerInitializer.SetInitializationError();
            _primerRollerInitializer.SetInitializationError();
            _imagerInitializer.SetInitializationError();
            _handInitializer.SetInitializationError();
        }
    }
}
