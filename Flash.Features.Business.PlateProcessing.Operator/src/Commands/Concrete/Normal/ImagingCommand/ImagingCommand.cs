/*
 * Runs one imaging task for a plate on the imager. A background task first moves the plate from
 * its current module into the imager, unless it is already there. A continuation then initializes
 * the imager and walks the microplate's target positions, starting from the task's last position.
 * For each target it autofocuses, captures one frame per imaging channel and saves that target's
 * frames to disk. Per target, TryFindBestFocusZ runs first, then ImagingChannel for each channel,
 * which calls CaptureSinglePhoto and PrepareImagerToCaptureImage. Abort and Interrupt share one
 * cancellation source that stops autofocus, while the Aborted and Interrupted flags are checked
 * between channels and decide the final task state.
 */
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Profile;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.Debugging.ExecutionTimeCounters;
using Flash.Features.Debugging.ExecutionTimeCounters.Extensions;
using Flash.Features.Debugging.ExecutionTimeCounters.SafeWrapper;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Helpers.Debugging.ExecutionTimeCounters;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Common.States;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Arm;
using static System.Math;
using static System.IO.Path;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common;
using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Configuration;
using Flash.DataModel.EventArguments;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand
{
    using ImageManager;

    /// <summary>
    /// The generic arguments bind the base command to an imaging task, the imager module, its state
    /// type and a trigger notifier. Module, HandModule, CommandTask, the Aborted and Interrupted
    /// flags and the transport helpers used below are not declared here and come from that base.
    /// </summary>
    public sealed class ImagingCommand : PrimerThermocyclerImagerCommandBase<ImagingTask, IImagerModule, ModuleState,
        ITriggerNotifier>
    {
        /// <summary>
        /// True when the plate reference splits either rows or columns into more than one section.
        /// It decides whether file names and image metadata carry a section letter.
        /// </summary>
        private readonly bool _isMultiSection;
        private readonly ICameraAutoFocusService _autoFocusService;
        private readonly IImagingHandPositionService _imagingHandPositionService;
        private readonly ICacheService _cacheService;
        private readonly ISystemInformationProvider _systemInformationProvider;
        private readonly ImagingSettings _settings;
        private readonly IReadOnlyList<ImagingChannel> _imagingChannels;
        private readonly string _resultPath;
        private readonly IPngMetadataHelper _pngFileService;
        private readonly IMessageBus _messageBus;
        /// <summary>
        /// Shared by AbortSpecificModule and Interrupt, and its token is passed to autofocus, so
        /// cancelling it makes TryFindBestFocusZ return false. It is never recreated, so once
        /// cancelled, every later autofocus in this command is cancelled too.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenAbortOrInterrupt;
        /// <summary>
        /// Stays false until the first target is positioned, so GetImagingPos receives true only on
        /// that first call.
        /// </summary>
        private bool _isMatrixCalculationSaved;

        public ImagingCommand(IImagerModule imagerModule, IHandModule handModule, ImagingTask task,
            PlatePosition currentPlatePos, ITriggerNotifier notifier, string resultPath,
            IEnumerable<ITCModule> thermoCyclerModules, IBarcodeScannerModule barcodeScannerModule,
            ICacheService cacheService, Talbetra.Flash.Common.Logger.ICSWLogger logger,
            ISystemInformationProvider systemInformationProvider, IPngMetadataHelper pngFileService,
            IImagingChannelsProvider imagingChannelsProvider, IMessageBus messageBus,
            ICameraAutoFocusService autoFocusService, IImagingHandPositionService imagingHandPositionService,
            IBarcodesTracker barcodesTracker) :
            base(handModule, task, currentPlatePos, imagerModule, notifier, thermoCyclerModules, barcodeScannerModule,
                logger, messageBus, barcodesTracker)
        {
            // Module is supplied through the base constructor, so its imaging settings can be read
            // here.
            _settings = Module.ImagingSetting;
            Aborted = false;
            Interrupted = false;
            _cancellationTokenAbortOrInterrupt = new CancellationTokenSource();
            // For example, one column section and two row sections gives true.
            _isMultiSection = (task.PlateInfo.MicroplateReference.ColDefinition.Sections > 1 ||
                               task.PlateInfo.MicroplateReference.RowDefinition.Sections > 1);
            _resultPath = resultPath;
            // The channels must be generated before the LED powers below, because the power
            // selection needs their LED filters.
            _imagingChannels = imagingChannelsProvider.GenerateImagingChannels(CommandTask);
            _imagingHandPositionService = imagingHandPositionService;
            // Powers are chosen only when the task carries none, with one entry per distinct LED
            // filter. CaptureSinglePhoto later looks up each channel's LED filter in this map.
            task.RelativeLedPowers ??= Module.LedPowerSelector.GetOptimalLedPowers(_imagingChannels
                .Select(imagingChannel => imagingChannel.LedFilter).Distinct().ToArray());
            _autoFocusService = autoFocusService;
            _cacheService = cacheService;
            _systemInformationProvider = systemInformationProvider;
            _pngFileService = pngFileService;
            _messageBus = messageBus;
        }

        /// <summary>
        /// The error code used for this command when the task is reported as aborted.
        /// </summary>
        protected override ServiceResponseCode TaskAbortedErrorCode =>
            ServiceResponseCode.ImagingTaskAborted;

        /// <summary>
        /// Books the module, then returns a chain of two tasks: the first moves the plate, and the
        /// continuation images it and sets the final task state. The continuation has no
        /// continuation options, so it runs after the transport task whether that task succeeded or
        /// handled its own error, unless the shutdown token is cancelled first.
        /// </summary>
        public override Task RunAsync()
        {
            BookModule();

            _logger.LogInfoForLogAnalyzer($"{BarcodeSection} Start. {TaskState.Executing}");
            NotifyTransportStart();

            // The root counter collects sub-counters from both transport and imaging. Its report
            // is produced only in the imaging finally block, so no report is written when imaging
            // never starts.
            SafeExecutionTimeCounter executionTimeCounter = new(new ExecutionTimeCounter());
            var imagingCounter = executionTimeCounter.StartRootCounter("Imaging Command", "total-imaging-command-all");

            return Task.Run(() =>
            {
                try
                {
                    // When the plate already sits in the imager, the retrieve step is skipped and
                    // only the store into the imager runs.
                    bool alreadyInTargetLoc = CurrentPlatePosition.Module.ModuleType == ModuleType.Imager;
                    _logger.LogInfoForLogAnalyzer($@"{BarcodeSection} {(alreadyInTargetLoc ? "No need to retrieve. Plate already in " : "Retrieve plate from ")} {CurrentPlatePosition}");
                    if (!alreadyInTargetLoc)
                    {
                        using (imagingCounter.StartSubCounterScope("Retrieve plate from " + CurrentPlatePosition.Module.Name, "plate-retrieve"))
                        {
                            Retrieve(CurrentPlatePosition, false);
                        }
                    }

                    // Releases the booking of the plate's origin, either after the plate has been
                    // taken out or straight away when it never left the imager.
                    UnBookPlateOrigin();

                    // The store target is the imager module itself.
                    var plateFinishPosition = new PlatePosition(Module);
                    _logger.LogInfoForLogAnalyzer($"{BarcodeSection} Store plate to {plateFinishPosition}");
                    using (imagingCounter.StartSubCounterScope("Store plate to " + CurrentPlatePosition.Module.Name, "plate-store"))
                    {
                        Store(plateFinishPosition, false);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex.Message, ex);
                    // WrapImagingException keeps an existing service response code; any other
                    // failure is reported with the generic imaging error code.
                    HandleTransportError(WrapImagingException(ex));
                }
                finally
                {
                    // Runs on both success and failure of transport, before the continuation
                    // starts.
                    AfterRetrieveAndStorePlate();
                }
            }, SoftwareShutdownTokenSource.Token).ContinueWith(_ =>
            {
                try
                {
                    // A transport failure handled above can leave the task Errored. Returning here
                    // still runs the finally block, so AfterCommandExecution is always called.
                    if (CommandTask.State == TaskState.Errored) 
                        return;
                    //Requirement that command shouldn't be run if transport was aborted earlier.
                    if (Aborted)
                    {
                        // Records that the abort arrived before imaging started, which later
                        // selects TransportErrored over ProcessErrored.
                        AbortedDuringTransport = true;
                    }
                    if (!Aborted && !Interrupted)
                    {
                        // Interrupt reads this flag to decide whether it releases the hand module
                        // itself.
                        ProcessRunning = true;

                        _logger.LogInfo($"{BarcodeSection} Start. {TaskState.InProgress}");
                        NotifyTaskStart();
                        _logger.LogInfo(GetPlateDetails(CommandTask));

                        try
                        {
                            // The finally block logs and writes the timing report even when
                            // imaging throws; the exception then reaches the outer catch.
                            Imaging(imagingCounter);
                        }
                        finally
                        {
                            _logger.LogInfo($@"{BarcodeSection}. Imaging - estimated step time: { TimeSpan.FromMilliseconds(CommandTask.TaskProgressInfo.EstimatedTotalStepTime)}");
                            imagingCounter.FinishCounting();
                            executionTimeCounter.FinishAndGenerateReport(_logger);
                        }
                    }

                    if (Aborted)
                    {
                        // An abort during transport gives TransportErrored, and an abort after
                        // imaging had started gives ProcessErrored.
                        CommandTask.State = AbortedDuringTransport ? TaskState.TransportErrored : TaskState.ProcessErrored;
                    }
                    else if (Interrupted)
                    {
                        // An interrupt that lands after the last image still counts as Executed:
                        // 96 of 96 captured gives Executed, while 40 of 96 gives Interrupted.
                        var accomplish = CommandTask.ImagesToCaptureCount == CommandTask.CurrentCapturedImage;
                        CommandTask.State = accomplish ? TaskState.Executed : TaskState.Interrupted;
                    }
                    else
                    {
                        CommandTask.State = TaskState.Executed;
                    }
                }
                catch (Exception ex)
                {
                    // The light source is switched off before the error is reported, covering
                    // failures that happen outside Imaging's own finally block.
                    Module.LightSource.Shutdown();
                    _logger.LogException(ex.Message, ex);
                    HandleError(WrapImagingException(ex));
                }
                finally
                {
                    AfterCommandExecution();
                    _logger.LogInfoForLogAnalyzer($"{BarcodeSection} End ({CommandTask.State}).");
                }
            }, SoftwareShutdownTokenSource.Token);
        }

        /// <summary>
        /// Only adds a log line around the base shutdown abort.
        /// </summary>
        public override void InstrumentShutdownAbort()
        {
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Abortion due to instrument shut down requested.");
            base.InstrumentShutdownAbort();
        }

        /// <summary>
        /// Only cancels the shared token, which stops a running autofocus. The channel loop in
        /// ImageTarget stops on the Aborted flag, which this method does not set.
        /// </summary>
        protected override void AbortSpecificModule()
        {
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Abort requested.");
            // Passing false lets every registered callback run, and any callback exceptions are
            // collected into one AggregateException.
            _cancellationTokenAbortOrInterrupt.Cancel(false);
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Aborted.");
        }

        /// <summary>
        /// Cancels autofocus, marks the command interrupted and blocks the caller until
        /// WaitForCommandProcess is signalled.
        /// </summary>
        public void Interrupt()
        {
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Interrupt imaging requested.");
            _cancellationTokenAbortOrInterrupt.Cancel(false);
            // Set after the cancel. ImageTarget checks it between channels, and the RunAsync
            // continuation checks it before and after imaging.
            Interrupted = true;
            //Tricky: ensures Imaging process is finished before subsequent move/release module instructions.
            WaitForCommandProcess.WaitOne();
            //Requirement that should release Hand module only if imaging process hasn't started yed.
            if (!ProcessRunning)
            {
                // When imaging did run, the finally block in Imaging releases the hand instead.
                HandModule.BookedBy = null;
            }
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Imaging interrupted.");
        }


        /// <summary>
        /// Builds the multi-line summary logged when imaging starts. Channels are listed in
        /// _imagingChannels order, which is also the capture order.
        /// </summary>
        private string GetPlateDetails(ImagingTask task)
        {
            var plate = task.PlateInfo.MicroplateReference;
            var details = new StringBuilder("Plate details:\n");
            details.AppendLine($"Plate type: {plate.PlateType}");
            details.AppendLine($"Imaging channels: {task.ImagingChannels.Count}");
            details.AppendLine($"Imaging direction: {plate.ImagingDirection}");
            details.AppendLine($"Rows {plate.RowDefinition.Count}, Cols: {plate.ColDefinition.Count}");
            details.AppendLine($"Row sections: {plate.RowDefinition.Sections}, Col sections: {plate.ColDefinition.Sections}");
            details.AppendLine($"Imaging targets: {task.ImagingTargetsCount}");
            details.AppendLine("Imaging channels (ordered):\n" + string.Join("\n", _imagingChannels.Select(x => x.Name.ToString())));

            return details.ToString();
        }

        /// <summary>
        /// Example: filter "abc" with section name "B" gives "ABC_B.PNG", and on a single-section
        /// plate gives "ABC.PNG"; the name is placed under the well folder.
        /// </summary>
        private string GenerateCapturedImagePath(MicroplatePos wellPosition, string filterName, string wellPath)
        {
            var fileName = _isMultiSection
                ? $"{filterName.ToUpper()}_{GetWellSectionName(wellPosition)}.PNG"
                : $"{filterName.ToUpper()}.PNG";
            return Combine(wellPath, fileName);
        }

        /// <summary>
        /// Example: RunStepIndex 3 and well index 7 give resultPath/uuid/3-Imaging/07. PadLeft only
        /// pads, so index 123 stays "123".
        /// </summary>
        private string GetSaveFilePath(int wellIndex) =>
            Combine(_resultPath, CommandTask.PlateInfo.Uuid, $"{CommandTask.RunStepIndex}-Imaging", wellIndex.ToString().PadLeft(2, '0'));

        /// <summary>
        /// Turns the section's 1-based index within the well into letters, counting row by row
        /// across the column sections.
        /// </summary>
        private string GetWellSectionName(MicroplatePos wellPosition)
        {
            var sb = new StringBuilder();
            // Example: with 2 column sections, SectionRow 1 and SectionCol 1 give 1 + 1 + 1*2 = 4,
            // which becomes 'D'; section (0,0) gives 1, which becomes 'A'.
            var iterationLimit = wellPosition.SectionCol + 1 + wellPosition.SectionRow * CommandTask.PlateInfo.MicroplateReference.ColDefinition.Sections;
            while (iterationLimit > 0)
            {
                // This repeatedly converts the column index to a single 'digit' in base26 (A-Z)
                var code = iterationLimit % 26;
                // A code of 1 maps to 64 + 1, the character 'A'; each new letter is inserted in
                // front of the earlier ones.
                sb.Insert(0, (char)(64 + code));
                iterationLimit = iterationLimit / 26;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Prepares the imager for the channel, then captures one frame. Metadata is filled in
        /// three passes: from the imager module state, from the camera info, and from the frame
        /// itself. The caller owns the returned frame.
        /// </summary>
        private IFrame CaptureSinglePhoto(
            ImagingChannel channel, 
            double zPosition, 
            ImagingMetadata metadata,
            ITimeSubCounterCreator creator)
        {
            using var imageChannelCounter = creator.StartSubCounterScope($"ImageChannel() :: {channel}");

            var gain = channel.Gain;
            var binning = _settings.CaptureSetting.Binning;
            var durationOfExposure = channel.DurationOfExposure;
            var rotationFlag = _settings.CaptureSetting.RotationFlag;
            var illuminationPower = CommandTask.RelativeLedPowers[channel.LedFilter];

            const string groupPrefix = "imaging-target-channel";

            PrepareImagerToCaptureImage(channel, zPosition, metadata, imageChannelCounter, groupPrefix, rotationFlag, binning, illuminationPower);

            // Runs after preparation, so the module state copied into the metadata is the prepared
            // one.
            metadata.SetValuesFromImagerModule(Module);

            IFrame capturedFrame;
            using (imageChannelCounter.StartSubCounterScope("Taking actual picture", $"{groupPrefix}-{channel.Name.ToLower()}({durationOfExposure})-capture-image"))
            {
                // Uses the same gain, exposure, rotation, binning and power that
                // SetupCameraParameters received during preparation.
                Module.CaptureImage(out capturedFrame, gain, durationOfExposure, rotationFlag, binning, illuminationPower, out CameraInfo cameraInfo, true);
                metadata.ReadValuesFromCameraInfo(cameraInfo);
                metadata.SetValuesFromCapturedImage(capturedFrame);


                _logger.LogDebug($@"CameraInfo for captured photo: Gamma: {cameraInfo.Gamma}, BlackLevels: {cameraInfo.BlackLevels}, Sharpening: {cameraInfo.Sharpening}, " +
                                 $@"DeviceTemperature: {cameraInfo.DeviceTemperature}, DeviceUpTime: {cameraInfo.DeviceUptime}, PowerSupplyVoltage: {cameraInfo.PowerSupplyVoltage}.");
            }

            return capturedFrame;
        }

        /// <summary>
        /// Runs four independent setup steps concurrently. Task.WaitAll blocks until all of them
        /// finish and, if any fail, throws an AggregateException; WrapImagingException looks at the
        /// first inner exception of that AggregateException.
        /// </summary>
        private void PrepareImagerToCaptureImage(ImagingChannel channel, double zPosition, ImagingMetadata metadata,
            DisposableTimeCounter imageChannelCounter, string groupPrefix, RotationFlag rotationFlag, Binning binning,
            double illuminationPower)
        {
            using var initCounter = imageChannelCounter.StartSubCounterScope("Initialization", $"{groupPrefix}-pre-capture-setup");
            var durationOfExposure = channel.DurationOfExposure;
            var opticalFilter = channel.Name;
            var gain = channel.Gain;
            var zPos = new Coordinates { [Axis.Z] = zPosition };
            
            Task[] preCaptureSetupTasks = new Task[]
            {
                Task.Run(async () =>
                    {
                        using var _ =
                            initCounter.StartSubCounterScope(
                                    "Hand module Z-axis adjusting (filter compensation for better focus)");
                        // Only the Z axis is set in this Coordinates object. The delay after the
                        // move lets the hand come to a full stop before capture.
                        HandModule.MoveTo(zPos);
                        await Task.Delay(_settings.MovementFullStopDelayMs);
                    }
                ),

                Task.Run(() =>
                {
                    Dictionary<ArmAxes, DateTime> lastFilterActuationTimestamps;
                    using (initCounter.StartSubCounterScope($"Rotating Led and Camera filter to: {opticalFilter}"))
                    {
                        // In the returned map, the X key holds the LED filter timestamp and the Y
                        // key holds the camera filter timestamp. Filter metadata is written only
                        // when the module returns timestamps.
                        lastFilterActuationTimestamps = Module.RotateChannelTo(channel.LedFilter, channel.CameraFilter);
                    }

                    if (lastFilterActuationTimestamps != null)
                    {
                        var lastLedActuationTimestamp = lastFilterActuationTimestamps[ArmAxes.X];
                        var lastCameraFilterActuationTimestamp = lastFilterActuationTimestamps[ArmAxes.Y];

                        metadata.SetFiltersData(channel, lastLedActuationTimestamp, lastCameraFilterActuationTimestamp);
                    }
                }),
                Task.Run(() =>
                {
                    using (initCounter.StartSubCounterScope("Setup camera parameters"))
                    {
                        Module.SetupCameraParameters(gain, durationOfExposure, rotationFlag, binning,
                            illuminationPower, true);
                    }
                }),
                Task.Run(() =>
                {
                    using (initCounter.StartSubCounterScope("Setup LED power to imaging chanel"))
                    {
                        Module.SetLightSourcePower(illuminationPower, true);
                    }
                })
            };

            // Blocks this thread until the hand move, filter rotation, camera setup and LED setup
            // are all done.
            Task.WaitAll(preCaptureSetupTasks);
        }

        /// <summary>
        /// Autofocuses the target, then captures one frame per channel. It returns an empty list
        /// when autofocus is cancelled or when an abort or interrupt is seen between channels;
        /// ImagingSequence treats an empty list as the signal to stop.
        /// </summary>
        private IList<ImagingCapturedImageData> ImageTarget(MicroplatePos platePosition, int wellIndex, ITimeSubCounterCreator creator)
        {
            var platePositionText = $"Col={platePosition.WellCol}:{platePosition.SectionCol}, Row={platePosition.WellRow}:{platePosition.SectionRow}";
            using var imageWellCounter = creator.StartSubCounterScope("Image target: " + platePositionText, "imaging-target");
            // Echoes the target to the console in addition to the log.
            Console.WriteLine("\nTARGET: " + platePositionText + "\n");

            // No frames have been captured yet at this point, so there is nothing to dispose or
            // roll back.
            if (!TryFindBestFocusZ(platePosition, imageWellCounter, out var handPosition, out double wellBestFocusZ))
                return new List<ImagingCapturedImageData>();

            var imageAllChannelsCounter = imageWellCounter.StartSubCounterScope("Image all channels", "imaging-target-all-channels");
            List<ImagingCapturedImageData> wellImageData = null;
            try
            {
                wellImageData = new(_imagingChannels.Count);
                foreach (var channel in _imagingChannels)
                {
                    if (Aborted || Interrupted)
                    {
                        // Rolls back the counter by the frames already taken for this target. For
                        // example, with 2 of 4 channels done the counter drops by 2, so it again
                        // counts only the images of completed targets.
                        CommandTask.CurrentCapturedImage -= wellImageData.Count;
                        wellImageData.ForEach(imageData => imageData.Frame.Dispose());
                        return new List<ImagingCapturedImageData>();
                    }

                    var imageData = ImagingChannel(platePosition, wellIndex, wellBestFocusZ, channel, handPosition,
                        imageAllChannelsCounter);
                    wellImageData.Add(imageData);
                    CommandTask.CurrentCapturedImage += 1;
                }
            }
            catch
            {
                // On any exception the frames taken so far are disposed before rethrowing. The
                // null check is needed because the list is created inside the try block.
                wellImageData?.ForEach(imageData => imageData.Frame.Dispose());
                throw;
            }
            finally
            {
                // Disposed in finally so the timing scope ends on a normal return, an early return
                // and a throw.
                imageAllChannelsCounter.Dispose();
            }

            return wellImageData;
        }

        /// <summary>
        /// Computes the hand position first, then runs autofocus. It returns false only on
        /// cancellation; other exceptions propagate. handPosition is assigned before the try block,
        /// so it holds a value even when false is returned.
        /// </summary>
        private bool TryFindBestFocusZ(
            MicroplatePos platePosition,
            ITimeSubCounterCreator imageWellCounter,
            out Position3D handPosition,
            out double wellBestFocusZ)
        {
            var wellPos = CommandTask.PlateInfo.MicroplateReference.GetWellPositionAtPlate(platePosition);
            // The second argument is true only on the first call, as tracked by
            // _isMatrixCalculationSaved.
            handPosition = _imagingHandPositionService.GetImagingPos(wellPos, !_isMatrixCalculationSaved);
            // Set before autofocus, so even a cancelled first target prevents the calculation from
            // running again.
            _isMatrixCalculationSaved = true;
            try
            {
                var performExtendSearching = ShouldPerformExtendSearching(CommandTask.LastHandPosition, handPosition);
                using var imagerAutoFocusTargetInvokeCounter = imageWellCounter.StartSubCounterScope("Target focus finding", "imaging-target-autofocus" + (performExtendSearching ? "-extended" : ""));
                var bestFocusPoint = _autoFocusService.DetermineTargetOptimalZPosition(platePosition, handPosition, performExtendSearching, CommandTask.PlateBestZPositions,
                    CommandTask.PlateInfo.MicroplateReference, imagerAutoFocusTargetInvokeCounter, _cancellationTokenAbortOrInterrupt.Token);
                wellBestFocusZ = bestFocusPoint.Z;
                // The value is stored per plate position, including its section. It feeds
                // autofocus for later targets, ShouldPerformExtendSearching and LogFocusMatrix.
                CommandTask.PlateBestZPositions[platePosition] = bestFocusPoint.Z;
                return true;
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarn("Operation AF has been canceled.");
                // The caller returns at once when this method returns false, so this 0 is never
                // used.
                wellBestFocusZ = 0;
                return false;
            }
        }

        /// <summary>
        /// Builds the metadata, applies the focus offset for the channel's camera filter, captures
        /// the frame and derives its paths. The frame is not written to disk here; ImagingSequence
        /// hands it to the image manager.
        /// </summary>
        private ImagingCapturedImageData ImagingChannel(
            MicroplatePos platePosition, 
            int wellIndex, 
            double nextWellBestFocusZ, 
            ImagingChannel channel, 
            Position3D handPosition, 
            ITimeSubCounterCreator channelsCounter)
        {
            var metadata = new ImagingMetadata();
            // Example: a best Z of 5.20 plus a compensation of 0.15 gives 5.35 for this channel.
            var compensatedFocusZ = nextWellBestFocusZ + Module.GetAfCompensation(channel.CameraFilter);
            var imagingSector = CommandTask.PlateInfo.MicroplateReference.GetImagingSectorCoordinates(platePosition);

            metadata.SetGripperPosition(handPosition.X, handPosition.Y, compensatedFocusZ);
            var wellSectionSymbol = GetWellSectionSymbol(platePosition);
            metadata.SetImagingSector(imagingSector, platePosition, wellSectionSymbol);

            Console.WriteLine($"IMAGING :: target: {platePosition} | {channel}");

            var capturedFrame = CaptureSinglePhoto(channel, compensatedFocusZ, metadata, channelsCounter);
            var wellPath = GetSaveFilePath(wellIndex);
            var imagePath = GenerateCapturedImagePath(platePosition, channel.ImageFileName, wellPath);
            
            _logger.LogInfo($"Image captured: {platePosition}, {wellPath}");
            LogImageCaptured(platePosition, handPosition, compensatedFocusZ, channel);

            // Updated after every channel; the next target's extended-search check compares
            // against this value.
            CommandTask.LastHandPosition = handPosition;

            // The caller owns Frame. ImageTarget disposes it on abort or error, and otherwise
            // passes it on to the image manager.
            return new ImagingCapturedImageData
            {
                Frame = capturedFrame,
                ImagePath = imagePath,
                WellPath = wellPath,
                Metadata = metadata.ToReadOnlyDictionary(_cacheService.GetInstrumentSettingsJson()),
            };
        }

        /// <summary>
        /// Extended search is chosen when there is no previous hand position, no stored focus
        /// values, or a move of more than 10 on X or Y. Example: from (100,50) to (112,52) the X
        /// difference is 12, so the result is true; to (105,55) the result is false.
        /// </summary>
        private bool ShouldPerformExtendSearching(Position3D commandTaskLastHandPosition, Position3D handPosition)
        {
            if (commandTaskLastHandPosition == null || !CommandTask.PlateBestZPositions.Any())
                return true;

            if (Abs(handPosition.X - commandTaskLastHandPosition.X) > 10 ||
                Abs(handPosition.Y - commandTaskLastHandPosition.Y) > 10)
            {
                _logger.LogInfo($"Target is further away" + 
                                $"  X:{Abs(handPosition.X - commandTaskLastHandPosition.X).ToPrecisionOfPositionDouble(3)}" +
                                $"  Y:{Abs(handPosition.Y - commandTaskLastHandPosition.Y).ToPrecisionOfPositionDouble(3)}" + 
                                $"  extended searching required.");
                return true;
            }

            return false;
        }

        private void LogImageCaptured(MicroplatePos platePosition, Position3D handPosition, double compensatedFocusZ, ImagingChannel channel)
        {
            var stepTime = CommandTask.TaskProgressInfo.EstimatedTotalStepTime;
            var elapsed = CommandTask.TaskProgressInfo.ElapsedStepTime;

            // Example: 30 elapsed of 120 logs 25.0. The value is clamped to the range 0 to 100, so
            // an overrun logs 100.
            var progress = Max(Min(100 * elapsed / stepTime, 100), 0);
            _logger.LogInfo($@"{BarcodeSection} Imaging step progress: {progress,5:F1}%," +
                       $@" Time elapsed/total: {elapsed}/{stepTime}," +
                       $@" Images current/total: {CommandTask.CurrentCapturedImage}/{CommandTask.ImagesToCaptureCount}.");

            var capturedPosition =
                new Coordinates { [Axis.X] = handPosition.X, [Axis.Y] = handPosition.Y, [Axis.Z] = compensatedFocusZ };

            // Each axis is printed with three decimals, joined by commas.
            var handPositionLine =
                string.Join(", ", capturedPosition.Axes.Select(ax => capturedPosition[ax].ToString("F3")));
            _logger.LogInfoForLogAnalyzer(BarcodeSection + $" Image captured info -" +
                            $" channel: {channel.Name.ToUpperInvariant(),7} " +
                            $" plate position: {platePosition} " +
                            $" hand position: {handPositionLine}");
        }

        /// <summary>
        /// Returns an empty string on single-section plates and the section letters otherwise.
        /// </summary>
        private string GetWellSectionSymbol(MicroplatePos platePosition)
        {
            var wellSectionSymbol = String.Empty;
            if (_isMultiSection) wellSectionSymbol = GetWellSectionName(platePosition);
            return wellSectionSymbol;
        }

        #region Imaging Sequencing

        /// <summary>
        /// The finally block turns the LED off and releases the hand even when initialization or
        /// the sequence throws.
        /// </summary>
        private void Imaging(ITimeSubCounterCreator counterCreator)
        {
            try
            {
                InitializeImager(counterCreator);
                ImagingSequence(counterCreator);
            }
            finally
            {
                Module.SetLightSourcePower(0, false);
                HandModule.BookedBy = null;
            }
        }

        /// <summary>
        /// Runs three steps concurrently. The LED is set to the autofocus illumination power
        /// because the first action on each target is autofocus; PrepareImagerToCaptureImage then
        /// changes the power per channel.
        /// </summary>
        private void InitializeImager(ITimeSubCounterCreator counterCreator)
        {
            var initializationCounter = counterCreator.StartSubCounterScope("Imager initialization", "imaging-init");
            try
            {
                _logger.LogInfoForLogAnalyzer(BarcodeSection + " Begin: stop using camera, homing imager, set LED power");
                Task.WaitAll(
                    Task.Run(() =>
                    {
                        using var _ = initializationCounter.StartSubCounterScope("Imager - stop live streaming");
                        Module.StopLiveStreaming();
                    }),
                    Task.Run(() =>
                    {
                        using var _ = initializationCounter.StartSubCounterScope("Imager homing");
                        Module.Home();
                    }),
                    Task.Run(() =>
                    {
                        using var _ = initializationCounter.StartSubCounterScope("Setup LED source power");
                        Module.SetLightSourcePower(_settings.AFSettings.AFCapture.IlluminationPower);
                    })
                );
            }
            finally
            {
                // Disposed in finally so the timing scope closes even if Task.WaitAll throws.
                initializationCounter.Dispose();
            }
        }

        /// <summary>
        /// Images targets in iterator order, starting from the position the task holds as LastPos.
        /// For each target it images, saves, and, after the well's last section, announces the
        /// well. It stops at the first empty result.
        /// </summary>
        private void ImagingSequence(ITimeSubCounterCreator counterCreator)
        {
            using var imagingSequenceCounter = counterCreator.StartSubCounterScope("Entire core imaging sequence", "imaging-sequence");

            _logger.LogInfo($"Start imaging from {CommandTask.LastPos}.");
            var platePosIterator = new MicroplatePosIterator(CommandTask.PlateInfo.MicroplateReference, CommandTask.LastPos);
            
            using ImagingCapturedImageManager imageManager = new ImagingCapturedImageManager(_logger, _pngFileService, _systemInformationProvider);
            foreach (MicroplatePos targetWellPosition in platePosIterator)
            {
                int wellIndex = platePosIterator.GetWellIndex();
                _logger.LogInfo($"Start imaging target: {targetWellPosition} well index: {wellIndex}");
                IList<ImagingCapturedImageData> result = ImageTarget(targetWellPosition, wellIndex, imagingSequenceCounter);
                if (!result.Any())
                {
                    // Records the target where imaging stopped as LastPos, the same field this
                    // method builds its iterator from.
                    CommandTask.LastPos = targetWellPosition;
                    _logger.LogWarn($"Aborting imaging target: {targetWellPosition} well index: {wellIndex}");
                    return;
                }
                
                // Saves once per target and clears the buffer, so the manager holds at most one
                // target's frames at a time.
                using (imagingSequenceCounter.StartSubCounterScope($"Save images (count: {imageManager.ImageCount}) to disk (once per well), pos: {targetWellPosition}", "save-images"))
                {
                    imageManager.AddRange(result);
                    imageManager.SaveToDiskAndCleanBuffer();
                }
                _logger.LogInfo($"End imaging target: {targetWellPosition} well index: {wellIndex}");

                // This is true while more sections of the well remain, so the upload message goes
                // out only after the well's last section, once per well.
                var isAtSecondTargetInRowOrColumn = !platePosIterator.IsLastSecOfWell();
                if (isAtSecondTargetInRowOrColumn) continue;

                NotifyImageReadyToUpload(wellIndex);
            }

            // Reached only when the iterator runs to the end; the early return above skips it.
            LogFocusMatrix();
        }
        
        /// <summary>
        /// Logs a grid from row 0 to the highest stored well row and from column 0 to the highest
        /// stored well column, using each well's section (0,0) key. Example: a highest row of 7 and
        /// a highest column of 11 give 8 lines of 12 values.
        /// </summary>
        private void LogFocusMatrix()
        {
            if (!CommandTask.PlateBestZPositions.Any()) return;

            var sb = new StringBuilder("Focus matrix for plate: \r\n");
            var keys = new StringBuilder("display focus matrix keys: \r\n");
            for (var i = 0; i <= CommandTask.PlateBestZPositions.Max(s => s.Key.WellRow); i++)
            {
                sb.Append("row: ");
                for (var j = 0; j <= CommandTask.PlateBestZPositions.Max(s => s.Key.WellCol); j++)
                {
                    var wellPos = new MicroplatePos(i, j, 0, 0);
                    sb.Append($"{CommandTask.PlateBestZPositions[wellPos].ToPrecisionOfPositionDouble(3):###.000}  ");
                    keys.Append(wellPos + " ");
                }

                sb.AppendLine();
                keys.AppendLine();
            }

            _logger.LogDebug(keys.ToString());
            _logger.LogInfo(sb.ToString());
        }
        
        /// <summary>
        /// Uses the same folder that GetSaveFilePath gives while saving, so the message points at
        /// the well folder that holds all of its section images.
        /// </summary>
        private void NotifyImageReadyToUpload(int wellIndex)
        {
            var filePath = GetSaveFilePath(wellIndex);
            
            var imageCapturedData = new ImageCapturedData(filePath, CommandTask.PlateInfo.Barcode, CommandTask.PlateInfo.Uuid, CommandTask.RunStepIndex, wellIndex);
            var imageCapturedMessage = new ImageCapturedMessage<ImageCapturedData>(imageCapturedData);
            _messageBus.Publish(imageCapturedMessage);
        }

        #endregion Imaging Sequencing

        /// <summary>
        /// Example: an AggregateException from Task.WaitAll that wraps a ServiceResponseException
        /// yields that inner exception. Any other exception is wrapped in a new generic imaging
        /// error, with the original as its inner exception.
        /// </summary>
        private static Exception WrapImagingException(Exception ex) => 
            ex as ServiceResponseException ?? ex.InnerException as ServiceResponseException ?? new ServiceResponseException("Generic imaging error occurred.", ServiceResponseCode.ImagingTaskExceptionOccurred, ex);
    }
}
