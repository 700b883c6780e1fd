/*
 * Runs a servicing cycle on one thermocycler module: it moves a plate from its drawer position
 * onto the module and clamps it, heats to a target temperature and holds it there while recording
 * the module's temperature readings, and carries the plate back. Heat subscribes to the module's
 * events and polls the module once a second from a timer. It then blocks until either the
 * temperature-reached event or CancelHeat releases it, and soaks afterwards. Log events are sorted
 * into ramping and soaking series by _actionCounter and written as JSON once heating ends. Hand,
 * drawer and module are reserved through their BookedBy properties around each transport.
 */
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Thermocycler;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Utils.Serialization.Json;
using Talbetra.Flash.Driver.ThermoController;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler.Concrete
{
    public class ThermocycleServicingCommand : CommandBaseWithHandMovement<ThermocycleServicingTask, ITriggerNotifier>, ICommand
    {
        private readonly IDrawerModule _drawerOrigin;
        private readonly IPlateInfo _plateInfo;
        private readonly ITCModule _tcModule;
        private readonly JsonNetSerializer _serializer;
        private readonly ManualResetEventSlim _waitForTemperatureToBeReached;
        /// <summary>
        /// Drawer slot the plate came from; ReturnPlateAsync uses it as the destination.
        /// </summary>
        private readonly PlatePositionAtDrawer _drawerPos;
        private readonly string _resultDirectory;
        /// <summary>
        /// True until the module's minute counter moves past _firstDutyMinutes; while true, soaking
        /// seconds are counted relative to _firstLogDutyCtr.
        /// </summary>
        private bool _isFirstLogMinute;
        /// <summary>
        /// Second counter of the last ramping log event, used as the zero point for seconds in the
        /// first soaking minute.
        /// </summary>
        private byte _firstLogDutyCtr;
        private CancellationTokenSource _heatingCancellationSource;
        private CyclingConsolidatedLogs _latestConsolidatedLogs;
        /// <summary>
        /// Wall-clock anchor taken at the last ramping log event; every logged timestamp is this
        /// plus the elapsed duty time.
        /// </summary>
        private DateTime _offset;
        private TCFinalTemperaturesDto _reachedTemperature;
        /// <summary>
        /// Heating phase: -1 before thermo control is enabled, 0 while ramping, 1 after the wait
        /// for the target ends. Log events are ignored at -1, and the low bit selects the ramping
        /// or soaking series.
        /// </summary>
        private int _actionCounter;
        /// <summary>
        /// Minute counter of the last ramping log event; subtracted from later events to give
        /// elapsed minutes.
        /// </summary>
        private uint _firstDutyMinutes;

        public ThermocycleServicingCommand(
            IHandModule handModule,
            ThermocycleServicingTask task,
            ITriggerNotifier notifier,
            PlatePositionAtDrawer currentPlatePos,
            ITCModule tcModule,
            IDrawerModule plateOrigin,
            IPlateInfo plateInfo,
            string resultDirectory,
            string timeFormat,
            IEnumerable<ITCModule> thermoCyclerModules,
            IBarcodeScannerModule barcodeScannerModule,
            ICSWLogger logger,
            IMessageBus messageBus,
            IBarcodesTracker barcodesTracker) : base(handModule, task, notifier, currentPlatePos, thermoCyclerModules, barcodeScannerModule, logger, messageBus, barcodesTracker)
        {
            _drawerPos = currentPlatePos;
            _tcModule = tcModule;
            _drawerOrigin = plateOrigin;
            _plateInfo = plateInfo;
            _resultDirectory = resultDirectory;
            // Starts unset; Heat resets it again before each wait, and it is released by
            // OnTemperatureReached or CancelHeat.
            _waitForTemperatureToBeReached = new ManualResetEventSlim(false);
            _isFirstLogMinute = false;
            _actionCounter = -1;

            _serializer = new JsonNetSerializer();
            // Sets the date format used when the temperature logs are serialized.
            _serializer.SetDateTimeFormat(timeFormat);
        }

        public bool IsHeating { get; private set; }

        public bool IsPickedUp { get; private set; }

        public ThermocycleServicingTask CurrentTask => CommandTask;

        /// <summary>
        /// Cancelling the token makes the Wait or Soak delay in Heat throw
        /// OperationCanceledException, and Set also releases the wait; Heat then skips soaking and
        /// runs its cleanup.
        /// </summary>
        public ServiceResponseCode CancelHeat()
        {
            _logger.LogInfo($"[HEATING] cancelling heating process");
            _heatingCancellationSource.Cancel();
            _waitForTemperatureToBeReached.Set();
            return ServiceResponseCode.Success;
        }

        public string GetSelectedModuleName()
        {
            return _tcModule.Name;
        }

        public string GetSelectedPlateBarcode()
        {
            return _plateInfo.Barcode;
        }

        /// <summary>
        /// Blocks the caller for the whole ramp and soak and returns Success even when it stopped
        /// on error or cancel; non-cancel errors go to HandleError instead.
        /// </summary>
        public ServiceResponseCode Heat(float targetTemperature, float rampingSpeed, int duration)
        {
            _logger.LogInfo($"[HEATING] starting watchdog");
            // Polls the module every 1000 ms on a timer thread for as long as heating runs.
            System.Timers.Timer watchDog = new System.Timers.Timer(1000);
            watchDog.Elapsed += WatchDog_Elapsed;
            watchDog.Start();

            try
            {
                // Subscribes before thermo control is enabled so that the first log and reached
                // events are not missed.
                SubscribeEvent();
                _heatingCancellationSource = new CancellationTokenSource();
                // Clears a Set left over from an earlier run or cancel, so the wait cannot return
                // straight away.
                _waitForTemperatureToBeReached.Reset();
                _reachedTemperature = new TCFinalTemperaturesDto(0);

                IsHeating = true;
                _actionCounter = -1;
                _latestConsolidatedLogs = new CyclingConsolidatedLogs(0, 0, 1);

                _logger.LogInfo($"[HEATING] heating process start, enable thermo control. Target temperature: {targetTemperature}, rampingSpeed: {rampingSpeed}, duration: {duration}");
                _tcModule.EnableThermoControl();
                // Moves to 0, so log events from now on are recorded as ramping.
                _actionCounter++;

                _logger.LogInfo($"[HEATING] set target temperature: {targetTemperature}, rampingSpeed: {rampingSpeed}");
                _tcModule.SetTemperature(targetTemperature, rampingSpeed);

                _logger.LogInfo($"[HEATING] wait temperature to be reached");
                _waitForTemperatureToBeReached.Wait(_heatingCancellationSource.Token);
                // Moves to 1, so the remaining log events go into the soaking series.
                _actionCounter++;

                // The wait can also return normally when CancelHeat's Set is seen first, hence the
                // explicit check.
                if (!_heatingCancellationSource.IsCancellationRequested)
                {
                    _logger.LogInfo($"[HEATING] temperature reached {_reachedTemperature}°C. Hold soaking for {duration} second(s)");
                    Soak(duration, _heatingCancellationSource.Token);
                }
            }
            catch (Exception ex)
            {
                // A cancel from CancelHeat ends heating quietly; any other exception is passed to
                // HandleError.
                if (ex is OperationCanceledException == false)
                {
                    HandleError(ex);
                }
            }
            finally
            {
                // The inner finally still stops the watchdog and clears IsHeating if disabling,
                // unsubscribing or saving throws.
                try
                {
                    _logger.LogInfo($"[HEATING] disable thermo control");
                    _tcModule.DisableThermoControl();

                    UnSubscribeEvent();

                    _heatingCancellationSource.Dispose();
                    _logger.LogInfo($"[HEATING] saving temperature logs");
                    // Runs after success, cancel or error alike, saving whatever readings were
                    // collected.
                    SaveTemperatureLog();
                }
                finally
                {
                    _logger.LogInfo($"[HEATING] stopping watchdog");
                    watchDog.Elapsed -= WatchDog_Elapsed;
                    watchDog.Stop();
                    watchDog.Dispose();

                    IsHeating = false;
                }
            }

            _logger.LogInfo($"[HEATING] heating process done");
            return ServiceResponseCode.Success;
        }

        public Task ReturnPlateAsync()
        {
            // Books the hand and drawer for the move back; Transport's finally releases both.
            HandModule.BookedBy = this;
            _drawerOrigin.BookedBy = this;

            return Task.Run(() =>
            {
                Transport(_drawerPos);

                // Reached only if Transport returns; when it throws, the task faults and the
                // module stays booked.
                _tcModule.BookedBy = null;
            });
        }

        public Task RunAsync()
        {
            return Task.CompletedTask;
        }

        public Task MovePlateToTcAndClampPlate()
        {
            HandModule.BookedBy = this;
            _tcModule.BookedBy = this;
            _drawerOrigin.BookedBy = this;

            // Notification and bookings happen on the caller's thread before the background move
            // starts.
            NotifyTransportStart();

            return Task.Run(() =>
            {
                Transport(new PlatePosition(_tcModule));
                _tcModule.Clamp();

                // ErrorCode may have been set during the move or clamp, for example by
                // OnErrorOccurred; the module is then released rather than left reserved.
                if (CommandTask.ErrorCode != ServiceResponseCode.Success)
                {
                    _tcModule.BookedBy = null;
                }

                // Set even when ErrorCode shows an error, but not if Transport or Clamp threw.
                IsPickedUp = true;
            });
        }

        /// <summary>
        /// Appends the six sensor readings (L0–L2, R0–R2) as one sample. Timestamps are spaced 100
        /// ms apart and end at _offset plus the elapsed duty time, so each reading gets its own
        /// time.
        /// </summary>
        private void AddTemperatureData(TemperatureLoggingData logs, int second)
        {
            if (_latestConsolidatedLogs == null)
            {
                return;
            }

            // Example: _firstDutyMinutes 10, DutyMinutes 12, second 7 gives 2 min 7 s, so R2 is
            // stamped _offset+2:07 and L0 500 ms earlier.
            uint minute = logs.DutyMinutes - _firstDutyMinutes;
            TimeSpan diffTime = new TimeSpan(0, (int)minute, second);
            // An even counter (0) means ramping; 1 means soaking.
            if ((_actionCounter & 1) == 0)
            {
                _latestConsolidatedLogs.Measurement.Ramping.Add(new TemperatureLog(logs.TemperatureL0, _offset.Add(diffTime).AddMilliseconds(-500)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(new TemperatureLog(logs.TemperatureL1, _offset.Add(diffTime).AddMilliseconds(-400)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(new TemperatureLog(logs.TemperatureL2, _offset.Add(diffTime).AddMilliseconds(-300)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(new TemperatureLog(logs.TemperatureR0, _offset.Add(diffTime).AddMilliseconds(-200)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(new TemperatureLog(logs.TemperatureR1, _offset.Add(diffTime).AddMilliseconds(-100)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(new TemperatureLog(logs.TemperatureR2, _offset.Add(diffTime)));
            }
            else
            {
                _latestConsolidatedLogs.Measurement.Soaking.Add(new TemperatureLog(logs.TemperatureL0, _offset.Add(diffTime).AddMilliseconds(-500)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(new TemperatureLog(logs.TemperatureL1, _offset.Add(diffTime).AddMilliseconds(-400)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(new TemperatureLog(logs.TemperatureL2, _offset.Add(diffTime).AddMilliseconds(-300)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(new TemperatureLog(logs.TemperatureR0, _offset.Add(diffTime).AddMilliseconds(-200)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(new TemperatureLog(logs.TemperatureR1, _offset.Add(diffTime).AddMilliseconds(-100)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(new TemperatureLog(logs.TemperatureR2, _offset.Add(diffTime)));
            }
        }

        private void OnErrorOccurred(object sender, ServiceResponseCode e)
        {
            _logger.LogInfo($"Error event received ({e})");
            CommandTask.ErrorCode = e;
        }

        private void OnTemperatureReached(object sender, TCFinalTemperaturesDto e)
        {
            _reachedTemperature = e;
            _waitForTemperatureToBeReached.Set();
        }

        private void OnUpdateTemperatureLogs(object sender, TemperatureLoggingData logs)
        {
            // Each ramping event re-anchors _offset and the duty baselines to itself and is
            // stamped one second after the anchor. The last ramping event therefore becomes the
            // zero point for soaking.
            if (_actionCounter == 0)
            {
                _offset = DateTime.Now;
                _isFirstLogMinute = true;
                _firstLogDutyCtr = logs.DutyCounter;
                _firstDutyMinutes = logs.DutyMinutes;
                AddTemperatureData(logs, 1);
            }
            else if (_actionCounter > 0)
            {
                // After the first minute the raw second counter is used, because the minute
                // difference already accounts for the elapsed time.
                int second = logs.DutyCounter;
                if (_isFirstLogMinute)
                {
                    if (logs.DutyMinutes == _firstDutyMinutes)
                    {
                        // Example: baseline counter 20 and current counter 25 in the same minute
                        // give second 6, continuing from the ramping stamp at second 1.
                        second = 1 + logs.DutyCounter - _firstLogDutyCtr;
                    }
                    else
                    {
                        _isFirstLogMinute = false;
                    }
                }

                AddTemperatureData(logs, second);
            }
        }

        private void SaveTemperatureLog()
        {
            string directory = Path.Combine(
                _resultDirectory,
                "SingleThermocycling",
                _tcModule.ID.ToString());

            // An existing folder is deleted recursively and recreated, so each module's folder
            // keeps only the latest run's file.
            if (!Directory.Exists(directory))
            {
                _logger.LogInfo($"[HEATING] creating directory SingleThermocycling\\{_tcModule.ID}");
                Directory.CreateDirectory(directory);
            }
            else
            {
                _logger.LogInfo($"[HEATING] deleting directory SingleThermocycling\\{_tcModule.ID}");
                Directory.Delete(directory, true);
                _logger.LogInfo($"[HEATING] creating directory SingleThermocycling\\{_tcModule.ID}");
                Directory.CreateDirectory(directory);
            }

            string title = DateTime.Now.ToString("yyyyMMddHHmmss");
            string fileName = "log_" + title + ".json";
            _logger.LogInfo("[HEATING] creating new temperature logs file " + fileName);
            using (StreamWriter writer = File.CreateText(Path.Combine(directory, fileName)))
            {
                // Written as a one-element list holding the consolidated logs of this run.
                writer.Write(_serializer.Serialize(new List<CyclingConsolidatedLogs>()
                {
                    _latestConsolidatedLogs
                }));
            }
        }

        /// <summary>
        /// Waits in one-second steps, checking the token each time; a duration of zero or less
        /// returns at once.
        /// </summary>
        private void Soak(int duration, CancellationToken cancellationToken)
        {
            for (int i = 0; i < duration; i++)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // A cancel during the delay throws OperationCanceledException, which Heat catches.
                Task.Delay(TimeSpan.FromSeconds(1)).Wait(cancellationToken);
            }
        }

        private void SubscribeEvent()
        {
            _tcModule.TemperatureReached += OnTemperatureReached;
            _tcModule.UpdateTemperatureLogs += OnUpdateTemperatureLogs;
            _tcModule.ErrorOccurred += OnErrorOccurred;
        }

        /// <summary>
        /// Moves the plate from the base class's CurrentPlatePosition to destination. It always
        /// frees the hand and drawer but leaves the module's booking to the callers; errors are
        /// reported through HandleError and rethrown.
        /// </summary>
        private void Transport(PlatePosition destination)
        {
            try
            {
                Retrieve(CurrentPlatePosition, true, false);
                Store(destination, true);

                _logger.LogInfo($"Transport to {destination} completed");
            }
            catch (Exception e)
            {
                HandleError(e);
                _logger.LogError($"Transport to {destination} failed");
                throw;
            }
            finally
            {
                _drawerOrigin.BookedBy = null;
                HandModule.BookedBy = null;
            }
        }

        private void UnSubscribeEvent()
        {
            _tcModule.TemperatureReached -= OnTemperatureReached;
            _tcModule.UpdateTemperatureLogs -= OnUpdateTemperatureLogs;
            _tcModule.ErrorOccurred -= OnErrorOccurred;
        }

        /// <summary>
        /// Runs on a timer thread once a second while Heat is active, asking the module for its
        /// status and temperatures.
        /// </summary>
        private void WatchDog_Elapsed(object sender, ElapsedEventArgs e)
        {
            _tcModule.GetThermoStatus();
            _tcModule.GetThermoTemperature();
            _tcModule.GetThermoCyclerTemperatures();
        }
    }
}
