/*
 * Runs imager calibration as a maintenance service and returns response codes instead of throwing.
 * MovePlateToImager creates the single ImagerCalibrationCommand and stores it in the maintenance
 * command container. Most later calls look that command up and forward to it, returning a fixed
 * code, null or default when none is stored. ReturnPlateFromImager clears the drawer bookings and
 * abandons the command, which ends the cycle. Camera settings such as gain, exposure, filters and
 * light power go straight to the imager module through a wrapper that turns exceptions into codes.
 * HomeHand homes the hand either directly or through a HomeModuleCommand, depending on who holds
 * the hand.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Flash.Configuration;
using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Profile;
using Flash.DataModel.Service;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Features.Business.Maintenance.Calibration.Core.Imager.Concrete;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Generic.HomeModuleCommand;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Features.LowLevel.Logging.Abstractions;
using Flash.Module.Common;
using Flash.Module.Common.States;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.Drawer;
using Flash.Module.Thermocycler;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.MicroplateStore.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Imager
{
    public class ImagerCalibrationService : IImagerCalibrationService
    {
        private readonly IImagingHandPositionService _imagingHandPositionService;
        private readonly IHandCameraTuningService _handCameraTuningService;
        private readonly ISystemInformationProvider _systemInformationProvider;
        private readonly IMicroplateReferenceRepository _microplateRepository;
        private readonly IConfigFileSaver _configFileSaver;
        private readonly IMessageBus _messageBus;
        private readonly ICameraAutoFocusService _autoFocusService;
        private readonly IBarcodesTracker _barcodesTracker;
        private readonly ICacheService _cacheService;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ICSWLogger _logger;
        private readonly IMaintenanceCommandContainer _commandContainer;
        private readonly IHandModule _handModule;
        private readonly IImagerModule _imagerModule;
        /// <summary>
        /// Every drawer, not only the plate's source drawer, must be free and homed to start a
        /// move. All drawers are then booked to the calibration command until the plate is returned
        /// or the move fails.
        /// </summary>
        private readonly IDrawerModule[] _drawerModules;
        private readonly ITCModule[] _thermoCyclerModules;
        private readonly IBarcodeScannerModule _barcodeScannerModule;

        /// <summary>
        /// Module references are taken from the modules container once, here, and reused for the
        /// life of the service.
        /// </summary>
        public ImagerCalibrationService(
            IInstrumentModules modules,
            IMicroplateReferenceRepository microplateRepository,
            IHardwareInfo hardwareInfo,
            IBarcodesTracker barcodesTracker,
            ICSWLogger logger,
            IMaintenanceCommandContainer commandContainer,
            ICacheService cacheService,
            ISystemInformationProvider systemInformationProvider,
            IConfigFileSaver configFileSaver,
            IMessageBus messageBus,
            ICameraAutoFocusService autoFocusService,
            IImagingHandPositionService imagingHandPositionService,
            IHandCameraTuningService handCameraTuningService)
        {
            _imagingHandPositionService = imagingHandPositionService;
            _handCameraTuningService = handCameraTuningService;
            _microplateRepository = microplateRepository;
            _hardwareInfo = hardwareInfo;
            _barcodesTracker = barcodesTracker;
            _logger = logger;
            _commandContainer = commandContainer;
            _cacheService = cacheService;
            _systemInformationProvider = systemInformationProvider;
            _configFileSaver = configFileSaver;
            _messageBus = messageBus;
            _autoFocusService = autoFocusService;
            _handModule = modules.Hand;
            _drawerModules = modules.Drawers;
            _imagerModule = modules.Imager;
            _thermoCyclerModules = modules.TCModules;
            _barcodeScannerModule = modules.BarcodeScanner;
        }

        /// <summary>
        /// Validation, command creation and drawer booking run inside the modules lock, so callers
        /// that take the same lock see them as one step. The lock is released before waiting on the
        /// run, so the long physical move does not hold it.
        /// </summary>
        public ServiceResponseCode MovePlateToImager(string barcode)
        {
            Task task;
            ImagerCalibrationCommand cmd;
            using ((_hardwareInfo.ModulesLock.Lock()))
            {
                cmd = _commandContainer.GetCommand<ImagerCalibrationCommand>();
                // Only one calibration command may be stored at a time. An existing one means a
                // plate is already out for calibration.
                if (cmd != null) return ServiceResponseCode.ImagerServiceCalibrationActive;

                var source = _barcodesTracker.SearchBarcodeInDrawer(barcode);
                // A null source means the barcode is not tracked in any drawer, so there is
                // nothing to fetch.
                if (source == null) return ServiceResponseCode.NotSourceDrawerFoundPlateNotStored;

                var microplateReference = _microplateRepository.GetFirstOrNull(barcode);
                if (microplateReference == null) return ServiceResponseCode.MicroplateReferenceNotFound;

                if (!ValidationHelper.AreModulesHealthy(new IModule[] { _handModule, _imagerModule }
                    , out var responseCode)) return responseCode;
                // Any booked hand, imager or drawer, or any drawer not in the Homed state, rejects
                // the request before a command is created.
                if (_handModule.Booked || _imagerModule.Booked || Array.Exists(_drawerModules, e => e.Booked) ||
                    Array.Exists(_drawerModules, e => (e.CurrentState != DrawerModuleState.Homed))) return ServiceResponseCode.MovePlateDestinationNotAvailable;

                var plateInfo = new PlateInfo(barcode, microplateReference, null, source);

                var calibrationTask = new ImagerCalibrationTask(plateInfo);
                // The hand arm's current Z position is read at this moment and handed to the
                // command.
                cmd = new ImagerCalibrationCommand(
                    _handModule, _imagerModule, calibrationTask
                    , null, source, "Storage", _thermoCyclerModules
                    , _barcodeScannerModule, _logger, _cacheService
                    , _handModule.HandArm.Position[Axis.Z]
                    , _autoFocusService
                    , _imagingHandPositionService
                    , _configFileSaver
                    , _messageBus
                    , _systemInformationProvider
                    , _handCameraTuningService
                    , _barcodesTracker);

                // The command is stored before it runs, so forwarding calls such as live
                // streaming, MoveHand or focus can reach it while the plate is moving.
                _commandContainer.SetCommand(cmd);
                foreach (var drawerModule in _drawerModules)
                {
                    drawerModule.BookedBy = cmd;
                }

                task = cmd.RunAsync();
            }
            // Blocks the calling thread until the command's run completes.
            task.Wait();

            // The outcome comes from the command's task ErrorCode, not from the Task object.
            var ack = cmd.CurrentTask.ErrorCode;
            // On failure, bookings on the hand, the imager and every drawer are cleared and the
            // command is abandoned, so a new MovePlateToImager passes the check above. On Ok the
            // command stays stored and the drawers stay booked until ReturnPlateFromImager.
            if (ack != ServiceResponseCode.Ok)
            {
                _handModule.BookedBy = null;
                _imagerModule.BookedBy = null;
                foreach (var drawerModule in _drawerModules)
                {
                    drawerModule.BookedBy = null;
                }
                _commandContainer.AbandonCommand<ImagerCalibrationCommand>();
            }
            return ack;
        }

        /// <summary>
        /// Without a stored command this returns ImageControllerCalibrationCommandNotcreateYet. The
        /// same pattern applies to the other code-returning forwarders below.
        /// </summary>
        public ServiceResponseCode StartLiveStreaming(int port) =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.StartLiveStreaming(port) ?? ServiceResponseCode.ImageControllerCalibrationCommandNotcreateYet;

        public ServiceResponseCode StopLiveStreaming() =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.StopLiveStreaming() ?? ServiceResponseCode.ImageControllerCalibrationCommandNotcreateYet;

        /// <summary>
        /// Runs the command's ReturnPlate synchronously, then unbooks the drawers and abandons the
        /// command whatever ErrorCode results, so a later MovePlateToImager can start fresh.
        /// </summary>
        public ServiceResponseCode ReturnPlateFromImager(string barcode)
        {
            var cmd = _commandContainer.GetCommand<ImagerCalibrationCommand>();
            if (cmd == null) return ServiceResponseCode.ImageControllerCalibrationCommandNotcreateYet;
            // An unhealthy hand or imager leaves the command stored and the drawers booked.
            if (!ValidationHelper.AreModulesHealthy(new IModule[] { _handModule, _imagerModule }
                , out var ack)) return ack;
            cmd.ReturnPlate();
            foreach (var drawerModule in _drawerModules)
            {
                drawerModule.BookedBy = null;
            }
            ack = cmd.CurrentTask.ErrorCode;
            _commandContainer.AbandonCommand<ImagerCalibrationCommand>();
            return ack;
        }

        public ServiceResponseCode MoveHand(float positionX, float positionY, float positionZ) =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.MoveHand(positionX, positionY, positionZ) ?? ServiceResponseCode.ImageControllerCalibrationCommandNotcreateYet;

        /// <summary>
        /// Returns null when no command is stored, so callers must handle a null position.
        /// </summary>
        public Position3D MoveHand(WellCorner wellCorner) =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.MoveHand(wellCorner);

        public string[] GetCalibrationWellName(string barcode) =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.GetWellName();

        public ServiceResponse<ImagerCalibrationOutput> UpdateHandTuningValue(Position3D[] handPos) =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.UpdateHandTuningValue(handPos)
            ?? new ServiceResponse<ImagerCalibrationOutput>(ServiceResponseCode.ImageControllerCalibrationCommandNotcreateYet);

        /// <summary>
        /// Returns 0 when no command is stored.
        /// </summary>
        public double FindFocus() =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.FindFocus() ?? default;

        public ServiceResponseCode InitializeCalibration() =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.InitializeCalibration() ?? ServiceResponseCode.ImageControllerCalibrationCommandNotcreateYet;

        public string GetCurrentPlateBarcode() =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.GetCurrentPlateBarcode();

        /// <summary>
        /// Camera setting calls need no stored command. They act on the imager module directly and
        /// report failures through ExecuteCameraTeachingAction.
        /// </summary>
        public ServiceResponseCode SetGain(float gain) => ExecuteCameraTeachingAction(() =>
            _imagerModule.SetCaptureGain(gain));

        public ServiceResponseCode SetExposure(float exposure) => ExecuteCameraTeachingAction(() =>
            _imagerModule.SetCaptureExposure(exposure));

        /// <summary>
        /// LED filter and CamFilter input values are the filter names from the ComboBox
        /// Ofc channels are created from the filter names, and we check if those are contained in the system
        /// We need both channels for the hardware function
        /// </summary>
        public ServiceResponseCode ChangeFilter(string ledFilter, string camFilter)
        {
            var ledChannel = _imagerModule.GetOpticalFilter(ledFilter);
            var camChannel = _imagerModule.GetOpticalFilter(camFilter);

            // Both channels must be supported. For example, a supported LED filter paired with an
            // unsupported camera filter still returns ProfileOpticalFilterNotSupported, and
            // nothing rotates.
            bool areFiltersSupported = new[] { ledChannel, camChannel }.All(
                e => _imagerModule.GetAllSupportedFilters().Contains(e));
            if (!areFiltersSupported)
            {
                return ServiceResponseCode.ProfileOpticalFilterNotSupported;
            }

            // The LED and camera channels are passed together in one rotation call.
            return ExecuteCameraTeachingAction(() => _imagerModule.RotateChannelTo(ledChannel, camChannel));
        }

        /// <summary>
        /// Power on reuses the illumination power stored in the module's capture setting, rather
        /// than a value from the caller.
        /// </summary>
        public ServiceResponseCode TurnLightSourcePowerOn() => ExecuteCameraTeachingAction(() =>
                 _imagerModule.SetLightSourcePower(_imagerModule.ImagingSetting.CaptureSetting.IlluminationPower, false));

        /// <summary>
        /// Power off sets the light source power to 0.
        /// </summary>
        public ServiceResponseCode TurnLightSourcePowerOff() => ExecuteCameraTeachingAction(() =>
                _imagerModule.SetLightSourcePower(0, false));

        public Position3D MoveHand(MicroplatePos microplatePos) =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.MoveHand(microplatePos);

        public ServiceResponseCode SetLightSourcePower(int relativePower) => ExecuteCameraTeachingAction(() =>
            _imagerModule.SetLightSourcePower(relativePower, false));

        public double FindFocusSingleCapture() =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.FindFocusSingleCapture() ?? default;

        public ServiceResponseCode SingleCapture(ImagerSingleCaptureData imagerSingleCaptureData)
        {
            var cmd = _commandContainer.GetCommand<ImagerCalibrationCommand>();
            // Unlike the other forwarders, a missing command is logged here and reported as
            // ImagerCalibrationCommandNotFound.
            if (cmd == null) _logger.LogError($"Imager calibration command not found, single capture not possible {ServiceResponseCode.ImagerCalibrationCommandNotFound}");
            return cmd?.SingleCapture(imagerSingleCaptureData) ?? ServiceResponseCode.ImagerCalibrationCommandNotFound;
        }

        public double GetLightSourcePower()
        {
            return _imagerModule.GetLightSourcePower();
        }

        public string GetImagerModuleName() =>
            _commandContainer.GetCommand<ImagerCalibrationCommand>()?.GetModuleName();

        /// <summary>
        /// Reads the auto-focus capture and channel settings from the imager module's imaging
        /// settings. Gain and exposure are narrowed to float.
        /// </summary>
        public AutoFocusSettings GetAutoFocusSettings()
        {
            var aFCaptureSetting = _imagerModule.ImagingSetting.AFSettings.AFCapture;
            var aFChannel = _imagerModule.ImagingSetting.AFSettings.AFChannel;
            return new AutoFocusSettings
            {
                Gain = (float)aFCaptureSetting.Gain,
                Exposure = (float)aFCaptureSetting.ExposureTime,
                LedPower = aFCaptureSetting.IlluminationPower,
                CameraFilter = aFChannel.Camera,
                LedFilter = aFChannel.Led
            };
        }

        /// <summary>
        /// The health check runs before the lock is taken. Inside the lock, one of two homing paths
        /// is chosen from the hand's current state and booking.
        /// </summary>
        public ServiceResponseCode HomeHand()
        {
            if (!ValidationHelper.IsModuleHealthy(_handModule, out var ack))
            {
                return ack;
            }

            var cmd = _commandContainer.GetCommand<ImagerCalibrationCommand>();
            Task<ServiceResponseCode> task = null;

            using (_hardwareInfo.ModulesLock.Lock())
            {
                // When the hand is initialized and booked by the stored calibration command, its
                // arm is homed directly on the thread pool, without a separate command.
                if (_handModule.CurrentState == ModuleState.Initialized &&
                    cmd != null &&
                    _handModule.BookedBy == cmd)
                {
                    task = Task.Run(() => ExecuteHandHomeAction(_handModule.HandArm.Home));
                }

                // When the hand is free, a HomeModuleCommand homes it, and the continuation turns
                // its completion into that command's ErrorCode.
                if (_handModule.Free)
                {
                    var homeCommand = new HomeModuleCommand(_handModule,_logger);
                     task= homeCommand.RunAsync().ContinueWith(_ => homeCommand.ErrorCode);

                }
            }

            // Result blocks outside the lock until homing finishes. If neither branch started a
            // task, for example because the hand is booked by something else, this returns
            // HandModuleInUse.
            return task?.Result ?? ServiceResponseCode.HandModuleInUse;
        }

        /// <summary>
        /// Exceptions are logged and never rethrown. A ServiceResponseException keeps its own code,
        /// and any other exception maps to HandHomingFailed.
        /// </summary>
        private ServiceResponseCode ExecuteHandHomeAction(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (ServiceResponseException e)
            {
                _logger.LogException(e.Message, e);
                return e.ResponseCode;
            }
            catch (Exception e)
            {
                _logger.LogException(e.Message, e);
                return ServiceResponseCode.HandHomingFailed;
            }

            return ServiceResponseCode.Ok;
        }

        /// <summary>
        /// Same mapping as ExecuteHandHomeAction, except that unknown exceptions become
        /// CameraLowLevelIssue.
        /// </summary>
        private ServiceResponseCode ExecuteCameraTeachingAction(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (ServiceResponseException e)
            {
                _logger.LogException(e.Message, e);
                return e.ResponseCode;
            }
            catch (Exception e)
            {
                _logger.LogException(e.Message, e);
                return ServiceResponseCode.CameraLowLevelIssue;
            }

            return ServiceResponseCode.Ok;
        }
    }
}
