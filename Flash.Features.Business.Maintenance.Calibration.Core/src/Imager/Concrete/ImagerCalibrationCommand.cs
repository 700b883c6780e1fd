/*
 * Runs one imager calibration session, from moving the plate in to saving the result. RunAsync
 * books the hand and imager and moves the plate from its current position into the imager. Callers
 * then jog the hand, find focus and take single captures, and UpdateHandTuningValue writes the
 * measured corner hand positions into the hand camera tuning config. ReturnPlate takes the plate
 * back to the drawer and releases both bookings. Two fields carry state between calls:
 * _bestFocusZ, which the focus and well moves set and SingleCapture reads, and _streamPort, which
 * StartLiveStreaming sets and FindFocus reads to restart the stream.
 */
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Profile;
using Flash.DataModel.Service;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Abstractions.Settings;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Flash.Features.LowLevel.ImagingPosition.Abstractions.Settings;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Talbetra.Flash.Common.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Configuration;
using Flash.Configuration.Microplate;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Imager.Concrete
{
    /// <summary>
    /// Imager calibration operations.
    /// </summary>
    public class ImagerCalibrationCommand
        : CommandBaseWithHandMovement<ImagerCalibrationTask, ITriggerNotifier>, IPullOutModuleName, ICommand
    {
        /// <summary>
        /// Put in front of every log message from this command so its lines can be picked out of
        /// the shared log.
        /// </summary>
        private readonly string _logPrefix = "Imager calibration:";
        /// <summary>
        /// Read once from the imager's imaging settings at construction. It supplies the auto-focus
        /// illumination power and the search range and step used by both focus methods.
        /// </summary>
        private readonly AFSettings _afSetting;
        /// <summary>
        /// Read from the cache once at construction. Supplies the binning, exposure, gain, rotation
        /// flag and live-stream illumination power applied by SetCameraSetting, SingleCapture and
        /// StartLiveStreaming.
        /// </summary>
        private readonly CaptureSettings _setting;
        private readonly ICameraAutoFocusService _cameraAutoFocusService;
        private readonly IImagingHandPositionService _imagingHandPositionService;
        private readonly ISystemInformationProvider _systemInformationProvider;
        private readonly IHandCameraTuningService _handCameraTuningService;
        private readonly ICacheService _cacheService;
        private readonly IImagerModule _imagerModule;
        private readonly IConfigFileSaver _configFileSaver;
        /// <summary>
        /// The drawer position given at construction, where ReturnPlate stores the plate.
        /// </summary>
        private readonly PlatePositionAtDrawer _drawerPlatePos;
        private readonly string _resultDirectory;
        /// <summary>
        /// Base Z for SingleCapture. Starts at the constructor value and is overwritten by
        /// FindFocus, FindFocusSingleCapture and MoveHand(MicroplatePos); the other two MoveHand
        /// overloads leave it unchanged.
        /// </summary>
        private double _bestFocusZ;
        /// <summary>
        /// Null until StartLiveStreaming is first called. StopLiveStreaming never clears it, so
        /// FindFocus restarts the stream on the last port even after the stream was stopped.
        /// </summary>
        private int? _streamPort;
        /// <summary>
        /// Set only after RunAsync has stored the plate in the imager. It stays null before that,
        /// or if the transfer threw.
        /// </summary>
        private string _pickedUpBarcode;

        public ImagerCalibrationCommand(IHandModule hand,
            IImagerModule imager,
            ImagerCalibrationTask task,
            ITriggerNotifier notifier,
            PlatePositionAtDrawer currentPlatePos,
            string resultDirectory,
            IEnumerable<ITCModule> thermoCyclerModules,
            IBarcodeScannerModule barcodeScannerModule,
            ICSWLogger logger,
            ICacheService cacheService,
            double bestFocusZ,
            ICameraAutoFocusService cameraAutoFocusService,
            IImagingHandPositionService imagingHandPositionService,
            IConfigFileSaver configFileSaver,
            IMessageBus messageBus,
            ISystemInformationProvider systemInformationProvider,
            IHandCameraTuningService handCameraTuningService,
            IBarcodesTracker barcodesTracker)
            : base(hand, task, notifier, currentPlatePos, thermoCyclerModules, barcodeScannerModule, logger, messageBus, barcodesTracker)
        {
            _imagerModule = imager;
            _drawerPlatePos = currentPlatePos;
            _afSetting = _imagerModule.ImagingSetting.AFSettings;
            _cacheService = cacheService;
            _setting = _cacheService.GetCaptureSettings();
            _resultDirectory = resultDirectory;
            _bestFocusZ = bestFocusZ;
            _cameraAutoFocusService = cameraAutoFocusService;
            _imagingHandPositionService = imagingHandPositionService;
            _configFileSaver = configFileSaver;
            _systemInformationProvider = systemInformationProvider;
            _handCameraTuningService = handCameraTuningService;
        }

        public ImagerCalibrationTask CurrentTask
        {
            get { return CommandTask; }
        }

        /// <summary>
        /// Find the best focus to be used.
        /// </summary>
        /// <returns>The z position of the best focus.</returns>
        public double FindFocus()
        {
            FocusPoint bestFocusPoint;
            try
            {
                _logger.LogInfo($"{_logPrefix} Turn off live stream and prepare for finding best focus");
                // The stream is stopped and the light turned off before the auto-focus lighting is
                // set. The returned code is ignored, so a stop failure is only logged.
                StopLiveStreaming();

                _imagerModule.SetLightSourcePower(_afSetting.AFCapture.IlluminationPower, false);

                _cameraAutoFocusService.SetupCameraForAutoFocus();

                // The token is never cancelled here, so the search always runs over the whole
                // range.
                var cancellationTokenSource = new CancellationTokenSource();
                SearchInRangeSettings searchSettings = _afSetting.AFSearch.SearchInRange;
                // Searches around the hand's current Z, using the extended range and the detailed
                // step from the auto-focus settings.
                bestFocusPoint = _cameraAutoFocusService.SearchInRange(
                    searchSettings.RangeExtended,
                    searchSettings.DetailedStep,
                    HandModule.Position[Axis.Z],
                    cancellationTokenSource.Token);
                _logger.LogInfo($"{_logPrefix} Best focus found at {bestFocusPoint.Z} score={bestFocusPoint.Focus}");
            }
            finally
            {
                // The light is turned off even if the search throws. In that case the exception
                // propagates and the hand does not move.
                _imagerModule.SetLightSourcePower(0, false);
            }

            // Only the Z axis is given, so the hand moves to the focus height and keeps its X and
            // Y.
            HandModule.MoveTo(new Coordinates {[Axis.Z] = bestFocusPoint.Z});

            _bestFocusZ = bestFocusPoint.Z;

            // Streaming is resumed only if it was started earlier. The imaging config's binning,
            // exposure and gain are applied again first, then the stream restarts on the stored
            // port.
            if (_streamPort is not null)
            {
                _logger.LogInfo(
                    $"{_logPrefix} Apply camera capture settings from imaging configuration.");
                SetCameraSetting();
                StartLiveStreaming((int)_streamPort);
            }

            return bestFocusPoint.Z;
        }

        /// <summary>
        /// Find the best focus with single captured image used for find focus
        /// </summary>
        /// <returns>The z position of the best focus.</returns>
        public double FindFocusSingleCapture()
        {
            // Unlike FindFocus, this method does not stop the live stream and does not restart it.
            // It rotates to the auto-focus filters, and it moves to the best Z and saves one image
            // while the auto-focus light is still on.
            _logger.LogInfo($"{_logPrefix} Start auto focus single capture.");
            FocusPoint bestFocusPoint;
            try
            {
                _imagerModule.SetLightSourcePower(_afSetting.AFCapture.IlluminationPower, false);
                _cameraAutoFocusService.RotateToAutoFocusFilters();
                _cameraAutoFocusService.SetupCameraForAutoFocus();

                var cancellationTokenSource = new CancellationTokenSource();
                SearchInRangeSettings searchSettings = _afSetting.AFSearch.SearchInRange;
                bestFocusPoint = _cameraAutoFocusService.SearchInRange(
                    searchSettings.RangeExtended,
                    searchSettings.DetailedStep,
                    HandModule.Position[Axis.Z],
                    cancellationTokenSource.Token);
                _logger.LogInfo($"{_logPrefix} Best focus found at {bestFocusPoint.Z} score={bestFocusPoint.Focus}");

                //moving to best focus found
                HandModule.MoveTo(new Coordinates { [Axis.Z] = bestFocusPoint.Z });

                //single capture in best focus and saves the captured image
                _imagerModule.CaptureImage(out IFrame capturedImage);

                // The frame is disposed once it has been written to disk.
                using (capturedImage)
                {
                    SaveCapturedImage(capturedImage);
                }
            }
            finally
            {
                _imagerModule.SetLightSourcePower(0, false);
            }

            // Recorded only after the light has been turned off and no step has thrown.
            _bestFocusZ = bestFocusPoint.Z;
            return bestFocusPoint.Z;
        }

        /// <summary>
        /// Returns the current plate barcode
        /// </summary>
        /// <returns></returns>
        public string GetCurrentPlateBarcode()
        {
            return _pickedUpBarcode;
        }

        /// <summary>
        /// Returns the name of the _imagerModule
        /// </summary>
        /// <returns></returns>
        public string GetModuleName()
        {
            return _imagerModule.Name;
        }

        /// <summary>
        /// Gets the wells name for calibration based on the given plate reference data.
        /// </summary>
        /// <returns> Array of string containing the wells name.</returns>
        public string[] GetWellName()
        {
            List<string> wellsNames = new();
            // Enum.GetValues returns the corners in order of numeric value. That is the same order
            // UpdateHandTuningValue assumes when it casts an array index to WellCorner.
            foreach (WellCorner wellCorner in (WellCorner[])Enum.GetValues(typeof(WellCorner)))
            {
                wellsNames.Add(CurrentTask.PlateInfo.MicroplateReference.GetCalibrationPointCoordinateWellName(wellCorner));
            }
            return wellsNames.ToArray();
        }

        /// <summary>
        /// Prepare module for calibration.
        /// </summary>
        /// <returns>Service response indicating whether the module is ready.</returns>
        /// <exception cref="ServiceResponseException">Thrown when module failed to set the parameters.</exception>
        public ServiceResponseCode InitializeCalibration()
        {
            _logger.LogInfo($"{_logPrefix} InitializeCalibration called");
            // Any exception from rotating the filters or applying settings comes back as a
            // response code. The default code is SvcGenericImagerError.
            return ExecuteImagerModule(() =>
            {
                _cameraAutoFocusService.RotateToAutoFocusFilters();
                SetCameraSetting();
            });
        }

        /// <summary>
        /// Move hand position to specified position, will clamp the target position since outlier position is not allowed.
        /// </summary>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        /// <param name="positionZ"></param>
        /// <returns></returns>
        /// <exception cref="ServiceResponseException">Thrown when hand module is not in ready state</exception>
        public ServiceResponseCode MoveHand(float positionX, float positionY, float positionZ)
        {
            // If the hand is not Ready, the method returns without moving or logging.
            if (HandModule.CurrentState != Module.Common.States.ModuleState.Ready)
            {
                return ServiceResponseCode.SvcHandNotReady;
            }

            _logger.LogInfo($"{_logPrefix} Request to moving at X:{positionX}, Y:{positionY}, Z: {positionZ}.");
            // The requested point is clamped to the hand's travel range, so the hand may stop
            // short of it. The second log line shows where it will actually go.
            Coordinates pos = ClampPositionToTravelRange(positionX, positionY, positionZ);
            _logger.LogInfo($"{_logPrefix} Will move to clamped position at {pos}.");
            // Exceptions from the move come back as a code, with SvcGenericHandError as the
            // default.
            return ExecuteHandMovement(() => HandModule.MoveTo(pos));
        }

        /// <summary>
        /// Move hand position to the specified well corner and calculate the expected position.
        /// </summary>
        /// <param name="wellCorner"></param>
        /// <returns></returns>
        /// <exception cref="ServiceResponseException">Thrown when argument is invalid</exception>
        public Position3D MoveHand(WellCorner wellCorner)
        {
            // The well's plate position is turned into a hand imaging position and then clamped.
            // The method returns the unclamped imagingPos, not the position the hand reached.
            // There is no Ready check, and movement exceptions propagate.
            Position3D wellPosition = CurrentTask.PlateInfo.MicroplateReference.GetWellPositionAtPlate(wellCorner);
            Position3D imagingPos = _imagingHandPositionService.GetImagingPos(wellPosition, true);
            _logger.LogInfo($"{_logPrefix} Request to move to {wellCorner}, calculated position : {imagingPos}");
            Coordinates targetPosition = ClampPositionToTravelRange((float)imagingPos.X, (float)imagingPos.Y, (float)imagingPos.Z);
            _logger.LogInfo($"{_logPrefix} Moving to {wellCorner}, using clamped position : {targetPosition}");
            HandModule.MoveTo(targetPosition);
            return imagingPos;
        }

        /// <summary>
        /// Move hand position to the specified well position and calculate the expected position.
        /// </summary>
        /// <param name="microplatePos"></param>
        /// <returns></returns>
        /// <exception cref="ServiceResponseException">Thrown when argument is invalid</exception>
        public Position3D MoveHand(MicroplatePos microplatePos)
        {
            // Same path as the WellCorner overload. The computed, unclamped Z also becomes
            // _bestFocusZ, so a later SingleCapture uses this well's nominal height.
            Position3D wellPosition = CurrentTask.PlateInfo.MicroplateReference.GetWellPositionAtPlate(microplatePos);
            Position3D imagingPos = _imagingHandPositionService.GetImagingPos(wellPosition, true);
            _logger.LogInfo($"{_logPrefix} Request to move to: {microplatePos}, calculated position : {imagingPos}");
            Coordinates targetPosition = ClampPositionToTravelRange((float)imagingPos.X, (float)imagingPos.Y, (float)imagingPos.Z);
            _logger.LogInfo($"{_logPrefix} Moving to: {microplatePos}, using clamped position : {targetPosition}");
            HandModule.MoveTo(targetPosition);
            _bestFocusZ = imagingPos.Z;

            return imagingPos;
        }

        /// <summary>
        /// Retrieve the currently loaded plate and put it back to drawer position
        /// </summary>
        public void ReturnPlate()
        {
            try
            {
                // The plate is taken from CurrentPlatePosition, which after RunAsync is the
                // imager, and stored at the drawer position given at construction.
                Retrieve(CurrentPlatePosition, true);
                Store(_drawerPlatePos);
            }
            catch (Exception exception)
            {
                // Errors are passed to HandleError rather than rethrown here.
                HandleError(exception);
            }
            finally
            {
                // Both bookings are released whether the return succeeded or failed.
                HandModule.BookedBy = null;
                _imagerModule.BookedBy = null;
            }
        }

        /// <summary>
        /// Run as async
        /// </summary>
        /// <returns></returns>
        public Task RunAsync()
        {
            // Bookings are set on the calling thread before the background task starts, so the
            // modules are reserved as soon as RunAsync returns.
            HandModule.BookedBy = this;
            _imagerModule.BookedBy = this;
            return Task.Run(() =>
            {
                try
                {
                    _logger.LogInfo($"{_logPrefix} start requested");
                    Retrieve(CurrentPlatePosition, true);
                    Store(new PlatePosition(_imagerModule));
                    // The barcode is recorded only once the plate has been stored in the imager.
                    _pickedUpBarcode = CommandTask.PlateInfo.Barcode;
                }
                catch (Exception exception)
                {
                    // Exceptions go to HandleError inside the task, so the returned Task ends
                    // without a fault unless HandleError itself throws.
                    HandleError(exception);
                }
            });
        }

        /// <summary>
        /// Single capture
        /// </summary>
        /// <param name="imagerSingleCaptureData"></param>
        /// <returns></returns>
        /// <exception cref="ServiceResponseException">Thrown when hand module not ready or failed to move to another well position</exception>
        public ServiceResponseCode SingleCapture(ImagerSingleCaptureData imagerSingleCaptureData)
        {
            _logger.LogInfo($"{_logPrefix} Start single capture. {imagerSingleCaptureData}.");

            // Gain and exposure are applied before the filters are checked. A request rejected
            // with SvcInvalidArgument has still changed them.
            _imagerModule.SetCaptureGain((double)imagerSingleCaptureData.Gain);
            _imagerModule.SetCaptureExposure((double)imagerSingleCaptureData.Exposure);

            OpticalFilter[] filters = new[] { imagerSingleCaptureData.CameraFilter, imagerSingleCaptureData.LedFilter };
            // Both the camera filter and the LED filter must be in the imager's supported list, or
            // nothing else happens.
            if (!Array.TrueForAll(filters, e => _imagerModule.GetAllSupportedFilters().Contains(e)))
            {
                return ServiceResponseCode.SvcInvalidArgument;
            }

            _imagerModule.RotateChannelTo(imagerSingleCaptureData.LedFilter, imagerSingleCaptureData.CameraFilter);

            // Z is the last focus height plus the camera filter's auto-focus compensation. For
            // example, a best focus of 10.0 and a compensation of 0.2 give a target of 10.2. The
            // move is Z only.
            double TargetPositionZ = _bestFocusZ + _imagerModule.GetAfCompensation(imagerSingleCaptureData.CameraFilter);
            HandModule.MoveTo(new Coordinates { [Axis.Z] = TargetPositionZ });

            // Binning and rotation come from the cached capture settings, not from the request.
            // Only the LED power comes from the request.
            _imagerModule.SetCaptureBinning(_setting.Binning);
            _imagerModule.SetRotationFlag(_setting.RotationFlag);
            _imagerModule.SetLightSourcePower(imagerSingleCaptureData.LedPower, false);
            IFrame capturedImage;
            try
            {
                _imagerModule.CaptureImage(out capturedImage);
            }
            finally
            {
                // The light is turned off even if the capture throws. That exception then
                // propagates instead of becoming a response code.
                _imagerModule.LightSource.SetPowerPercentage(0, false);
            }

            using (capturedImage)
            {
                // The frame is saved, then disposed when the using block ends.
                SaveCapturedImage(capturedImage);
            }

            return ServiceResponseCode.Success;
        }

        /// <summary>
        /// Start live streaming
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        /// <exception cref="ServiceResponseException">Thrown when failed to start streaming</exception>
        public ServiceResponseCode StartLiveStreaming(int port)
        {
            // The port is stored before the start is attempted, so FindFocus will try to restart
            // on it even if this start failed.
            _streamPort = port;
            _logger.LogInfo($"{_logPrefix} Start live streaming");
            return ExecuteImagerModule(() =>
            {
                _imagerModule.StartLiveStreaming(port);
                // After the stream starts, the light is set to the capture illumination power.
                _imagerModule.SetLightSourcePower(_setting.IlluminationPower, false);
            });
        }

        /// <summary>
        /// Stop live streaming
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ServiceResponseException">Thrown when failed to stop streaming</exception>
        public ServiceResponseCode StopLiveStreaming()
        {
            _logger.LogInfo($"{_logPrefix} Stop live streaming");
            // This first light-off call sits outside the Execute wrapper, so an exception from it
            // propagates. The second call runs after the stream stops.
            _imagerModule.SetLightSourcePower(0, false);
            return ExecuteImagerModule(() =>
            {
                _imagerModule.StopLiveStreaming();
                _imagerModule.SetLightSourcePower(0, false);
            });
        }

        /// <summary>
        /// Update the hand position tuning value and recalculate the value of hand camera transformation matrix
        /// </summary>
        /// <param name="handPositions">corner well positions</param>
        /// <returns></returns>
        public ServiceResponse<ImagerCalibrationOutput> UpdateHandTuningValue(Position3D[] handPositions)
        {
            // The tuning object from the cache is changed corner by corner and then saved.
            HandCameraTuning handTuning = _cacheService.GetHandCameraTuningConfigJson();
            // Index i is taken as the WellCorner with numeric value i. The positions must
            // therefore follow the order of the GetWellName names.
            for (int i = 0; i < handPositions.Length; i++)
            {
                WellCorner cornerPos = (WellCorner)i;
                UpdateHandTuningCornerValue(cornerPos, handPositions[i], handTuning);
            }

            // Called only after every supplied corner has been written.
            _handCameraTuningService.ReCalculateTransformationMatrix();

            (string name, string content) = _configFileSaver.Save(handTuning, ConfigCacheKey.HandCameraTuning);
            _logger.LogInfo($"{_logPrefix} HandCameraTuning updated with value: {handTuning}");

            // Reached only if the save did not throw, so the calibration date changes only after
            // the tuning is written.
            _imagerModule.UpdateCalibrationDate();

            return new ServiceResponse<ImagerCalibrationOutput>(ServiceResponseCode.Success, new ImagerCalibrationOutput()
            {
                FileName = name,
                Content = content
            });
        }

        /// <summary>
        /// Given the position list (X, Y, Z)
        /// will return the covered travel range position
        /// </summary>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        /// <param name="positionZ"></param>
        /// <returns></returns>
        private Coordinates ClampPositionToTravelRange(float positionX, float positionY, float positionZ)
        {
            Coordinates targetPos = new Coordinates
            {
                [Axis.X] = positionX,
                [Axis.Y] = positionY,
                [Axis.Z] = positionZ
            };

            // The hand module limits each axis to its travel range.
            return HandModule.ClampTargetPosition(targetPos);
        }

        /// <summary>
        /// Execute action on the hand
        /// </summary>
        /// <param name="action">Delegate method to be called</param>
        /// <returns></returns>
        private ServiceResponseCode Execute(Action action, ServiceResponseCode defaultResponse)
        {
            // Returns Success if the action does not throw. A ServiceResponseException keeps its
            // own code; any other exception becomes defaultResponse and is logged.
            ServiceResponseCode responseCode = ServiceResponseCode.Success;

            try
            {
                action();
            }
            catch (Exception exception)
            {
                responseCode = exception is ServiceResponseException e ? e.ResponseCode : defaultResponse;
                _logger.LogError($"8{_logPrefix} Error occurred : {responseCode}", exception);
            }

            return responseCode;
        }

        private ServiceResponseCode ExecuteHandMovement(Action action) => Execute(action, ServiceResponseCode.SvcGenericHandError);

        private ServiceResponseCode ExecuteImagerModule(Action action) => Execute(action, ServiceResponseCode.SvcGenericImagerError);

        private void SaveCapturedImage(IFrame capturedImage)
        {
            // Every capture goes to the same SingleCapture subfolder under the result directory
            // with the fixed name image.PNG. Each new capture overwrites the last one.
            string saveCaptureImageToPath = Path.Combine(_resultDirectory, "SingleCapture");

            if (!Directory.Exists(saveCaptureImageToPath))
            {
                Directory.CreateDirectory(saveCaptureImageToPath);
            }

            string fileName = "image.PNG";
            if (!Directory.Exists(saveCaptureImageToPath))
            {
                Directory.CreateDirectory(saveCaptureImageToPath);
            }

            // The IsLinux flag from the system information provider is passed to the frame's Save.
            capturedImage.Save(Path.Combine(saveCaptureImageToPath, fileName), _systemInformationProvider.IsLinux);
        }

        /// <summary>
        /// Applies the binning, exposure and gain from the cached capture settings. Calibration
        /// start and the restart after focus use it.
        /// </summary>
        private void SetCameraSetting()
        {
            _imagerModule.SetCaptureBinning(_setting.Binning);
            _imagerModule.SetCaptureExposure(_setting.ExposureTime);
            _imagerModule.SetCaptureGain(_setting.Gain);
        }

        private void UpdateHandTuningCornerValue(WellCorner corner, Position3D handPos, HandCameraTuning handTuning)
        {
            // Maps the corner to a row and column index in the plate reference.
            CurrentTask.PlateInfo.MicroplateReference.MapWellCornerToIndex(corner, out int indexRow, out int indexCol);

            // PlateX is the imaging offset of the corner's column and PlateY that of its row, both
            // with a third argument of 0. Together with the measured hand X, Y and Z they make up
            // the corner's tuning entry.
            handTuning.WellCorners[corner].PlateX = MicroplateReference.GetOffsetImaging(CurrentTask.PlateInfo.MicroplateReference.ColDefinition, indexCol, 0);
            handTuning.WellCorners[corner].PlateY = MicroplateReference.GetOffsetImaging(CurrentTask.PlateInfo.MicroplateReference.RowDefinition, indexRow, 0);

            handTuning.WellCorners[corner].HandX = handPos.X;
            handTuning.WellCorners[corner].HandY = handPos.Y;
            handTuning.WellCorners[corner].HandZ = handPos.Z;
        }
    }
}
