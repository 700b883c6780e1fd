/*
 * Runs one thermocycling task for a plate: it moves the plate into the thermocycler module, then
 * clamps it, drives the temperature steps of the cycling profile and releases the module. RunAsync
 * chains two tasks: a transport task that retrieves and stores the plate, then a continuation that
 * runs CyclingProcess only when the task is not in transport error, aborted or interrupted, and
 * then sets the final task state. CyclingProcess subscribes to module events, waits for the first
 * temperature log, starts a polling watchdog and runs RunSoakSequence, which sets each step's
 * temperatures, waits for TemperatureReached and then soaks. Module event handlers on other
 * threads share _actionCounter, the consolidated log objects and the wait handles with the cycling
 * thread. Errors travel through _exception and Abort, and AbortSpecificModule blocks on
 * _waitForCleanUp until CyclingProcess has finished its cleanup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Profile;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.Debugging.ExecutionTimeCounters;
using Flash.Features.Debugging.ExecutionTimeCounters.Extensions;
using Flash.Features.Debugging.ExecutionTimeCounters.SafeWrapper;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Features.LowLevel.Logging.Abstractions;
using Flash.Helpers.Debugging.ExecutionTimeCounters;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Hand;
using Flash.Module.Thermocycler;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.ThermoController;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ThermocycleCommand
{
    public class ThermocycleCommand : PrimerThermocyclerImagerCommandBase<ThermocycleTask, ITCModule, TCModuleState, ITriggerNotifier>
    {
        /// <summary>
        /// Set by StartCyclingProcess on the first temperature log after subscribing, and by
        /// AbortSpecificModule to release the wait early. Being auto-reset, each Set releases one
        /// WaitOne.
        /// </summary>
        private readonly AutoResetEvent _waitForLogToStartCycling;
        /// <summary>
        /// Set by OnTemperatureReached and by AbortSpecificModule. A Set that arrives while nobody
        /// waits stays signalled, so the next WaitOne returns at once.
        /// </summary>
        private readonly AutoResetEvent _waitForTemperatureToBeReached;
        /// <summary>
        /// Finished log groups, one per (profile index, step index, iteration).
        /// UpdateLatestConsolidatedLogsIfNeeded and the end of RunSoakSequence append to it.
        /// </summary>
        private readonly List<CyclingConsolidatedLogs> _consolidatedTempLogs;
        /// <summary>
        /// Manual-reset, so once CyclingProcess sets it in its final cleanup, every later wait in
        /// AbortSpecificModule returns immediately.
        /// </summary>
        private readonly ManualResetEvent _waitForCleanUp;
        /// <summary>
        /// Guards _exception and _abortedByException in HandleException, so concurrent error
        /// reports trigger Abort only once.
        /// </summary>
        private readonly object _exceptionLock;
        private readonly string _plateUuid;
        private readonly string _plateRunBy;

        private readonly IAuditTrailService _auditTrailService;
        private bool _abortedByException;
        private bool _isFirstLogMinute;
        /// <summary>
        /// Loop condition of WatchDog. CyclingProcess clears it in its finally so the polling loop
        /// ends after its current pass.
        /// </summary>
        private bool _keepAlive;
        /// <summary>
        /// True only between the start and the normal end of RunSoakSequence.
        /// OnThermoControllerReStarted ignores restarts while it is false.
        /// </summary>
        private bool _sequenceRunning;

        /// <summary>
        /// Duty counter of the first log. Logs in that same duty minute are numbered relative to it
        /// in OnUpdateTemperatureLogs.
        /// </summary>
        private byte _firstLogDutyCtr;

        /// <summary>
        /// Wall-clock time of the first log. Sample timestamps are this value plus the minutes
        /// elapsed since _firstDutyMinutes plus a second index.
        /// </summary>
        private DateTime _offset;
        private Exception _exception;

        private CyclingConsolidatedLogs _latestConsolidatedLogs = null;
        private TCFinalTemperaturesDto _reachedTemperature;

        // update log -1, start soaking (skip), update log 0, store first update log
        private int _actionCounter = -1;

        /// <summary>
        /// Current position in the profile. GetCurrentCycleIndexIteration and the consolidated log
        /// groups read it, so it must be updated before each step's logs arrive.
        /// </summary>
        private int _cyclingProfileIndex;
        private int _cyclingStepIndex;
        private int _repetition;
        /// <summary>
        /// Duty minute of the first log. It is subtracted from each later log's DutyMinutes to get
        /// elapsed minutes.
        /// </summary>
        private uint _firstDutyMinutes;

        protected override string BarcodeSection => $"[Barcode:{CommandTask.PlateInfo.Barcode}], {Module.Name}";

        public ThermocycleCommand(IHandModule psrModule, ITCModule thermoCyclerModule,
            ThermocycleTask task, PlatePosition currentPlatePos, ITriggerNotifier notifier, IEnumerable<ITCModule> thermoCyclerModules,
            IBarcodeScannerModule barcodeScannerModule, ICSWLogger logger, IAuditTrailService auditTrailService,
            IMessageBus messageBus, IBarcodesTracker barcodesTracker) : base(psrModule, task, currentPlatePos,
            thermoCyclerModule, notifier, thermoCyclerModules, barcodeScannerModule, logger, messageBus, barcodesTracker)
        {
            // Every wait handle starts unsignalled, so the first WaitOne on each really waits for
            // its event or for an abort.
            _waitForTemperatureToBeReached = new AutoResetEvent(false);
            _waitForLogToStartCycling = new AutoResetEvent(false);
            _waitForCleanUp = new ManualResetEvent(false);
            _consolidatedTempLogs = new List<CyclingConsolidatedLogs>();

            _keepAlive = true;
            _isFirstLogMinute = false;
            _sequenceRunning = false;

            _auditTrailService = auditTrailService;
            // Plate identity and operator are captured once here for the audit entry written in
            // RunAsync.
            _plateUuid = task.PlateInfo.Uuid;
            _plateRunBy = task.PlateInfo.RunSequenceBy;
            _exceptionLock = new object();
            _abortedByException = false;
        }

        protected override ServiceResponseCode TaskAbortedErrorCode
        {
            get { return ServiceResponseCode.TaskAbortedInThermoCycling; }
        }

        /// <summary>
        ///     Execute command.
        ///
        ///     1. Retrieve a plate from its storage
        ///     2. Clamp and thermocle
        ///     3. un-clamp and store a plate back.
        /// </summary>
        public override Task RunAsync()
        {
            BookModule();

            _logger.LogInfoForLogAnalyzer(
                $"{BarcodeSection} Start. {TaskState.Queued}",
                GetType().Name);

            // Records the module ID and controller serial number in the audit trail before any
            // plate movement starts.
            _auditTrailService.AuditThermocyclerUsed(
                _plateUuid,
                _plateRunBy,
                Module.ID.ToString(),
                Module.ThermoController.GetSerialNumber());

            NotifyTransportStart();

            /*
             * Anonymous method
             * - Do transport
             * - Do commanding
             * - Do transport
             *
             * If abort is requested after transport 1, Finished will not be reached.
             */
            var executionTimeCounter =  new SafeExecutionTimeCounter(new ExecutionTimeCounter());
            // The root counter starts on the caller's thread. FinishCounting and the report run
            // only in the branch that executes CyclingProcess, so no report is generated on
            // transport error, abort or interrupt.
            var thermocyclingCommandCounter = executionTimeCounter.StartRootCounter("Thermocycling Command", "total-thermocycling-command-all");
            // Both the transport task and its continuation take the shutdown token; if it is
            // cancelled before they start, they do not run. The transport body catches every
            // exception, so a failing transport still reaches the continuation.
            return Task.Run(() =>
                {
                    try
                    {
                        // A plate already sitting in the thermocycler hand is not retrieved again;
                        // only its storage into the module follows.
                        bool alreadyInPos = CurrentPlatePosition.Module.ModuleType == ModuleType.ThermoCyclerHand;
                        _logger.LogInfoForLogAnalyzer(
                            $"{BarcodeSection} {(alreadyInPos ? "No need to retrieve. Plate already in " : "Retrieve plate from ")} {CurrentPlatePosition}",
                            GetType().Name);

                        if (!alreadyInPos)
                        {
                            using (thermocyclingCommandCounter.StartSubCounterScope(
                                $"Retrieve plate from {CurrentPlatePosition.Module.Name}",
                                "plate-retrieve"))
                            {
                                Retrieve(CurrentPlatePosition);
                            }
                        }

                        UnBookPlateOrigin();

                        var toStorage = new PlatePosition(Module);
                        _logger.LogInfoForLogAnalyzer($"{BarcodeSection} Store plate to {toStorage}", GetType().Name);
                        using (thermocyclingCommandCounter.StartSubCounterScope(
                            $"Store plate to {toStorage}",
                            "plate-store"))
                        {
                            // Checked before Store: when the module holds no plate yet, the stored
                            // plate is passed as freshly cycled.
                            var isFreshlyCycled = !Module.HasPlate();
                            Store(toStorage, isFreshlyCycled);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(ex.Message, ex);
                        // After a transport failure the continuation sees TransportError in the
                        // task state and skips cycling and the final state assignment.
                        HandleTransportError(ex);
                    }
                    finally
                    {
                        // Runs whether transport succeeded, failed or was aborted.
                        AfterRetrieveAndStorePlate();
                    }
                }, SoftwareShutdownTokenSource.Token)
                .ContinueWith(delegate(Task task)
                {
                    try
                    {
                        // Returning here still runs the finally below, so AfterCommandExecution
                        // and the End log happen in every case.
                        if (CommandTask.State == TaskState.TransportError)
                        {
                            return;
                        }

                        // An abort that was already requested when transport ended is recorded, so
                        // the state below becomes TransportAborted rather than Aborted.
                        if (Aborted)
                        {
                            AbortedDuringTransport = true;
                        }

                        if (!Aborted && !Interrupted)
                        {
                            ProcessRunning = true;
                            _logger.LogInfoForLogAnalyzer($"{BarcodeSection} Start. {TaskState.Processing}",
                                GetType().Name);
                            NotifyTaskStart();

                            try
                            {
                                // The using declaration disposes the sub-counter when the try
                                // block ends, before the finally finishes the root counter.
                                using var _ = thermocyclingCommandCounter.StartSubCounterScope("Thermocycling process", "thermocycling-process");
                                // CyclingProcess rethrows any stored error after its cleanup; the
                                // outer catch then sends it to HandleError and skips the state
                                // assignment.
                                CyclingProcess(_);
                            }
                            finally
                            {
                                _logger.LogInfo($"{BarcodeSection}. Thermocycling - estimated step time: {TimeSpan.FromMilliseconds(CommandTask.TaskProgressInfo.EstimatedTotalStepTime)}", GetType().Name);
                                thermocyclingCommandCounter.FinishCounting();
                                executionTimeCounter.FinishAndGenerateReport(_logger);
                            }
                        }

                        // Aborted with AbortedDuringTransport gives TransportAborted, Aborted
                        // alone gives Aborted, otherwise Interrupted gives Interrupted, else
                        // Finished.
                        CommandTask.State = 
                            Aborted ? (AbortedDuringTransport ? TaskState.TransportAborted : TaskState.Aborted) : 
                            (Interrupted ? TaskState.Interrupted : TaskState.Finished);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(ex.Message, ex);
                        HandleError(ex);
                    }
                    finally
                    {
                        AfterCommandExecution();
                        _logger.LogInfoForLogAnalyzer($"{BarcodeSection} End ({CommandTask.State}).", GetType().Name);
                    }
                }, SoftwareShutdownTokenSource.Token);
        }

        public override void InstrumentShutdownAbort()
        {
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Abortion due to instrument shut down requested.",
                GetType().Name);
            base.InstrumentShutdownAbort();
        }

        /// <summary>
        /// Cancelling the token ends the Soak and WatchDog delays. Setting both events makes their
        /// pending WaitOne return true, so the cycling thread continues as if the signal arrived,
        /// and the step loop stops at its next Aborted check. The method then blocks until
        /// CyclingProcess has disabled, cooled down and unsubscribed.
        /// </summary>
        protected override void AbortSpecificModule()
        {
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Abort requested.", GetType().Name);

            TokenSource.Cancel();
            _waitForTemperatureToBeReached.Set();
            _waitForLogToStartCycling.Set();

            _logger.LogInfoForLogAnalyzer(BarcodeSection + " wait for abort process.", GetType().Name);
            _waitForCleanUp.WaitOne();

            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Aborted.", GetType().Name);
        }

        /// <summary>
        /// When not aborted or interrupted, a plate taken from a Drawer while the automatic sealer
        /// is used goes through RetrieveBase(positionFrom, true) instead of base.Retrieve. Sensor
        /// checks always use base.Retrieve.
        /// </summary>
        protected override void Retrieve(PlatePosition positionFrom, bool useAlternativeUnClamp = false,
            bool isSensorCheck = false)
        {
            if (!Aborted && !Interrupted)
            {
                // If the storage module is detected
                bool transferPlateOutOfDrawerItself = positionFrom.Module.ModuleType == ModuleType.Drawer && CommandTask.IsAutomaticSealerUsed;
                if (!isSensorCheck && transferPlateOutOfDrawerItself)
                {
                    RetrieveBase(positionFrom, true);
                    return;
                }
            }

            base.Retrieve(positionFrom, useAlternativeUnClamp, isSensorCheck);
        }

        /// <summary>
        ///     Add a duty minute to temperature data MiliSecond
        /// </summary>
        /// <param name="logs">Temperature log data.</param>
        /// <param name="second">The cycle index of the next second</param>
        private void AddTemperatureData(TemperatureLoggingData logs, int second)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Logs arriving before the first step has created a group are dropped.
            if (_latestConsolidatedLogs is null)
                return;

            // Example: first duty minute 10, log at minute 12 with index 7 gives a span of 2 min 7
            // s. The six readings are stamped at offset+2:07 minus 500, 400, 300, 200, 100 and 0
            // ms, so they stay distinct and ordered within that second.
            var diffMinute = logs.DutyMinutes - _firstDutyMinutes;
            var span = new TimeSpan(0, (int) diffMinute, second);
            // Even counter values mean ramping and odd mean soaking. RampingStarted moves -1 to 0
            // (ramping), reaching the target moves it to 1 (soaking), the next step's start to 2,
            // and so on.
            if (_actionCounter % 2 == 0)
            {
                _latestConsolidatedLogs.Measurement.Ramping.Add(
                    new TemperatureLog(logs.TemperatureL0, _offset.Add(span).AddMilliseconds(-500)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(
                    new TemperatureLog(logs.TemperatureL1, _offset.Add(span).AddMilliseconds(-400)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(
                    new TemperatureLog(logs.TemperatureL2, _offset.Add(span).AddMilliseconds(-300)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(
                    new TemperatureLog(logs.TemperatureR0, _offset.Add(span).AddMilliseconds(-200)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(
                    new TemperatureLog(logs.TemperatureR1, _offset.Add(span).AddMilliseconds(-100)));
                _latestConsolidatedLogs.Measurement.Ramping.Add(
                    new TemperatureLog(logs.TemperatureR2, _offset.Add(span)));
            }
            else
            {
                _latestConsolidatedLogs.Measurement.Soaking.Add(
                    new TemperatureLog(logs.TemperatureL0, _offset.Add(span).AddMilliseconds(-500)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(
                    new TemperatureLog(logs.TemperatureL1, _offset.Add(span).AddMilliseconds(-400)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(
                    new TemperatureLog(logs.TemperatureL2, _offset.Add(span).AddMilliseconds(-300)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(
                    new TemperatureLog(logs.TemperatureR0, _offset.Add(span).AddMilliseconds(-200)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(
                    new TemperatureLog(logs.TemperatureR1, _offset.Add(span).AddMilliseconds(-100)));
                _latestConsolidatedLogs.Measurement.Soaking.Add(
                    new TemperatureLog(logs.TemperatureR2, _offset.Add(span)));
            }

            stopwatch.Stop();
            _logger.LogInfoForLogAnalyzer(
                $"{BarcodeSection} overshooting - elapsed time in ms: {stopwatch.ElapsedMilliseconds}",
                GetType().Name);
        }

        /// <summary>
        /// Order matters: free the hand, clamp, subscribe, enable output, wait for the first log,
        /// start the watchdog, run the steps. The finally stops the watchdog, records
        /// LastIteration, disables and cools down only on success, always unsubscribes and sets
        /// _waitForCleanUp, then rethrows any stored error.
        /// </summary>
        private void CyclingProcess(ITimeSubCounterCreator counterCreator)
        {
            // Detach plate from hand before clamping and thermocycling just in case it's occupied, it can be used for entering another mount
            HandModule.BookedBy = null;
            // Clearing the hand booking first lets TriggerProcessNextTask hand the hand to another
            // queued task while this plate cycles.
            Notifier.TriggerProcessNextTask();

            // Start keep alive after finish un book the hand
            Task keepAlive = null;
            try
            {
                _logger.LogInfoForLogAnalyzer($"{BarcodeSection} Start clamping", GetType().Name);

                // NOTE: This can take unknown amount of time
                // For example if module goes into fault due to excessive current,
                // Excessive_current_faul_WaitMillis  * Excessive_current_faul_RetryCount 
                // E.g. Excessive_current_faul_WaitMillis=10000 * Excessive_current_faul_RetryCount=20, it will retry for 3 minutes
                using (counterCreator.StartSubCounterScope("Module clamp"))
                {
                    Module.Clamp();
                }
                
                // Subscribing after the clamp but before enabling output ensures
                // StartCyclingProcess sees the first log produced after enabling.
                SubscribeThermoEvent();

                _logger.LogInfoForLogAnalyzer(BarcodeSection + " Enabling thermo output", GetType().Name);
                using (counterCreator.StartSubCounterScope("EnableThermoControl()"))
                {
                    Module.EnableThermoControl();
                    // EnableTimeout is in seconds. On timeout the module is faulted and the throw
                    // is caught below, so disable and cooldown are skipped.
                    if (!_waitForLogToStartCycling.WaitOne(TimeSpan.FromSeconds(Module.ThermoController.EnableTimeout)))
                    {
                        Module.SetFault(ServiceResponseCode.TemperatureLogDataMissing);
                        throw new ServiceResponseException(
                            $"System did not receive temperature log after enabling ThermoController for {Module.ThermoController.EnableTimeout} seconds.",
                            ServiceResponseCode.TemperatureLogDataMissing);
                    }
                }

                // LongRunning gives the watchdog its own thread for its one-second polling loop.
                keepAlive = Task.Factory.StartNew(() => WatchDog(TokenSource.Token),
                    TaskCreationOptions.LongRunning);

                // Start cycling process
                _actionCounter = -1;
                using (var parent = counterCreator.StartSubCounterScope("RunSoakSequence()", "soak-sequence"))
                {
                    RunSoakSequence(parent);
                }
            }
            catch (Exception e)
            {
                // The error is stored instead of rethrown so the finally runs first.
                // HandleException on other threads may also write _exception; whatever is stored
                // last is rethrown.
                _exception = e;
            }
            finally
            {
                _keepAlive = false;
                _actionCounter = -1;

                // Taken from the indices at the point reached, so after an abort or error it shows
                // where cycling stopped.
                CommandTask.LastIteration = GetCurrentCycleIndexIteration();

                // With _keepAlive cleared, the watchdog exits after its current poll and
                // one-second delay, or sooner if the token was cancelled.
                keepAlive?.Wait();
                
                try
                {
                    // Any stored exception, including one set by an error event or a controller
                    // restart, skips disabling and cooling down. A plain abort without an
                    // exception still cools down.
                    if (_exception == null)
                    {
                        _logger.LogInfoForLogAnalyzer(BarcodeSection + " Disabling thermo output control.", GetType().Name);
                        using (counterCreator.StartSubCounterScope("DisableThermoControl")) 
                            Module.DisableThermoControl();

                        _logger.LogInfoForLogAnalyzer(BarcodeSection + " Cooling down.", GetType().Name);
                        using (counterCreator.StartSubCounterScope("Cooldown"))
                            Module.CoolingDown();
                    }
                }
                finally
                {
                    UnsubscribeThermoEvent();
                    // Set in a finally so that AbortSpecificModule is released even if disabling
                    // or cooling down throws.
                    _waitForCleanUp.Set();
                }
                
                _logger.LogInfo($"waitForCleanUp was set", GetType().Name);
                
                if (_exception != null)
                    throw _exception;
            }
        }

        private ThermoCycleIteration GetCurrentCycleIndexIteration()
        {
            return new ThermoCycleIteration(_cyclingProfileIndex, _repetition, _cyclingStepIndex);
        }

        /// <summary>
        ///     Handles exception.
        /// </summary>
        /// <remarks>
        ///     This method is called in separate thread, so
        ///     exception raised in this method won't be catchable by RunAsync.
        /// </remarks>
        private void HandleException(Exception e)
        {
            // Only the first caller runs Abort. Later callers still overwrite _exception but only
            // log a warning.
            lock (_exceptionLock)
            {
                _exception = e;
                if (!_abortedByException)
                {
                    _abortedByException = true;
                    Abort();
                }
                else
                {
                    _logger.LogWarn("Exception already occurred on " + Module.Name +
                                    ". Abort won't be performed second time.",
                        GetType().Name);
                }
            }
        }

        private void IncreaseActionCounter()
        {
            // Does nothing until OnRampingStarted has moved the counter from -1 to 0, so the first
            // step's pre-ramp call is a no-op.
            if (_actionCounter < 0)
                return;

            _actionCounter++;
        }

        private void OnErrorOccurred(object sender, ServiceResponseCode e)
        {
            string reason = $"Error Event Received ({e}). Abort task.";
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " " + reason, GetType().Name);
            // Module error events go through HandleException, so the first one aborts the task and
            // the cycling finally rethrows it.
            HandleException(new ServiceResponseException(reason, e));
        }

        private void OnRampingStarted(object sender, EventArgs e)
        {
            // Only the first ramping event counts; after that RunSoakSequence alone advances the
            // counter.
            if (_actionCounter > -1)
                return;
            _actionCounter++;
        }

        private void OnTemperatureReached(object sender, TCFinalTemperaturesDto e)
        {
            // Stored before Set, so the cycling thread logs the value of this event once its wait
            // returns.
            _reachedTemperature = e;
            _waitForTemperatureToBeReached.Set();
        }

        private void OnThermoControllerReStarted(object sender, EventArgs e)
        {
            // Restarts outside the step loop, such as during enabling or cooldown, are ignored.
            if (!_sequenceRunning)
                return;

            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Device restarted in the middle of soaking sequence.", GetType().Name);
            _exception = new ServiceResponseException(
                "Device restarted in the middle of soaking sequence.",
                ServiceResponseCode.ThermocyclerCrashedDuringThermalProtocolEvent);
            Abort();
        }

        private void OnUpdateTemperatureLogs(object sender, TemperatureLoggingData logs)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            if (_actionCounter < 0)
            {
                _logger.LogInfoForLogAnalyzer(
                    $"{BarcodeSection} Temperature logs received while the system is not in cycling process ( dutyMinute:{logs.DutyMinutes} dutyCtr:{logs.DutyCounter} ignored ).",
                    GetType().Name);
            }
            else
            {
                // Outside the first duty minute the raw duty counter is the second index. Example:
                // first log minute 5, counter 37; a later log in minute 5 with counter 40 gives
                // 1+40-37 = 4, while minute 6 with counter 2 gives 2.
                int index = logs.DutyCounter;

                if (_isFirstLogMinute)
                {
                    if (logs.DutyMinutes == _firstDutyMinutes)
                    {
                        index = 1 + logs.DutyCounter - _firstLogDutyCtr;
                    }
                    else
                    {
                        // Once a log from a later minute arrives, relative numbering stops for
                        // good until StartCyclingProcess runs again.
                        _isFirstLogMinute = false;
                    }
                }

                AddTemperatureData(logs, index);
            }

            stopwatch.Stop();
            _logger.LogInfoForLogAnalyzer(
                $"{BarcodeSection} overshooting - Elapsed time in ms: {stopwatch.ElapsedMilliseconds}", GetType().Name);
        }

        private void RunSoakSequence(ITimeSubCounterCreator counterCreator)
        {
            _sequenceRunning = true;
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " soaking sequence start.", GetType().Name);
            // The step list comes from the module's over/undershoot function, and its entries
            // carry the group Index used for repetition counting.
            IReadOnlyList<ThermocycleProfileCycling> cyclesWithOu = Module.OverUndershootFunction.GetCyclesWithOverUndershoot(CommandTask.Cycles);
            int cyclingStepLength = 0;
            // Every position starts at MinAmbientTemp, so the first step's ramp direction and
            // delta are measured from ambient.
            TemperatureArray lastTemp = new TemperatureArray(Module.MinAmbientTemp);
            _cyclingProfileIndex = -1;
            foreach (ThermocycleProfileCycling cycling in cyclesWithOu)
            {
                // Consecutive entries with the same Index share one repetition counter. For
                // example, two entries of index 0 with 3 and 2 cycles run repetitions 0–2 and then
                // 3–4, since cyclingStepLength becomes 5.
                if (_cyclingProfileIndex != cycling.Index)
                {
                    _repetition = 0;
                    cyclingStepLength = 0;
                }

                _cyclingProfileIndex = cycling.Index;

                cyclingStepLength += cycling.NumberOfCycles;
                while (_repetition < cyclingStepLength)
                {
                    foreach (ThermocycleProfileStep step in cycling.CyclingSteps)
                    {
                        _cyclingStepIndex = step.Index;
                        // Checked before every step; returning here skips the final log flush and
                        // leaves _sequenceRunning true.
                        if (Aborted)
                        {
                            return;
                        }

                        // Picks the position with the largest absolute change. For example, last
                        // [60, 60] and step [95, 55] give deltas 35 and -5, so the step is
                        // "RampingUp by 35" with target 95. A zero delta is labelled RampingDown.
                        var tempWithTemperatureDelta = step.TemperatureArray.Temperatures
                            .Select((value, index) => new {Temperature = value, TemperatureDelta = value - lastTemp.Temperatures[index]});

                        var temperatureWithMaxDelta = tempWithTemperatureDelta
                            .OrderByDescending(c => Math.Abs(c.TemperatureDelta)).First();

                        string ramping = temperatureWithMaxDelta.TemperatureDelta > 0 ? "RampingUp" : "RampingDown";
                        float delta = Math.Abs(temperatureWithMaxDelta.TemperatureDelta);

                        // Opens the log group for this step before the counter turns even, so the
                        // ramping logs land in the new group.
                        UpdateLatestConsolidatedLogsIfNeeded();
                        IncreaseActionCounter();
                        
                        Console.WriteLine($"THERMOCYCLING :: Group: {cycling.Index + 1} | {step} | rep. {_repetition + 1}/{cyclingStepLength}");
                        Module.SetGradientTemperature(step.TemperatureArray.Temperatures, step.RampingSpeed);

                        _logger.LogInfoForLogAnalyzer(BarcodeSection + " wait for temperature to be reached.",
                            GetType().Name);

                        if (step.OverUnderShoot != OverUnderShootEnum.Idle)
                        {
                            _logger.LogInfo($"{step.OverUnderShoot.ToString()} step. {(step.IsAllTemperaturesSame ? "Temperature: " + step.TemperatureArray.Temperatures.First() + "°C" : (object)step.TemperatureArray.Temperatures)}", GetType().Name);
                        }

                        using (counterCreator.StartSubCounterScope($"WaitForTemperatureToBeReached() {ramping} by {delta} to {step.TemperatureArray}"))
                        {
                            // The timeout depends on the chosen position's target temperature, not
                            // on the size of the delta.
                            WaitForTemperatureToBeReached(temperatureWithMaxDelta.Temperature);
                        }

                        // The counter turns odd, so the logs that arrive during the hold go to
                        // Soaking.
                        IncreaseActionCounter();
                        _logger.LogInfoForLogAnalyzer(
                            $"{BarcodeSection} " +
                            $"Cycle: {cycling.Index + 1}/{cyclesWithOu.Count} " +
                            $"Repetition: {_repetition + 1}/{cyclingStepLength} " +
                            $"Temperature reached {_reachedTemperature}°C. Hold soaking for {step.Duration} second(s).",
                            GetType().Name);

                        if (step.Duration > 0)
                        {
                            using (counterCreator.StartSubCounterScope(
                                $"Soak() duration: {step.Duration}s in {step.TemperatureArray}"))
                            {
                                Soak(step.Duration, TokenSource.Token);
                            }
                        }

                        lastTemp = step.TemperatureArray;
                    }

                    _repetition++;
                }
            }


            // Adds the last group unless the list's last entry already has the same cycle,
            // iteration and step index. The || short-circuits on an empty list, so Last() is never
            // reached when the list is empty.
            if (_latestConsolidatedLogs is not null)
            {
                if (!(_consolidatedTempLogs.Any() && _consolidatedTempLogs.Last().CycleIndex ==
                      _latestConsolidatedLogs.CycleIndex && _consolidatedTempLogs.Last().Iteration ==
                      _latestConsolidatedLogs.Iteration) || !(_consolidatedTempLogs.Last().CycleStepIndex ==
                      _latestConsolidatedLogs.CycleStepIndex))
                {
                    _consolidatedTempLogs.Add(_latestConsolidatedLogs);
                }

                _latestConsolidatedLogs = null;
            }

            _logger.LogInfoForLogAnalyzer(BarcodeSection + " soaking sequence end.", GetType().Name);
            _sequenceRunning = false;
        }

        private void Soak(int durationInSecond, CancellationToken cancellationToken)
        {
            // Holding in one-second slices lets a cancellation end the soak within about a second;
            // a 30-second step makes up to 30 delays.
            TimeSpan soakTime = TimeSpan.FromSeconds(1);

            // Temperature holding
            try
            {
                for (var i = 0; i < durationInSecond; i++)
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    Task.Delay(soakTime, cancellationToken).Wait(cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // DO nothing, abortion handled by parent function
            }
            catch (Exception e)
            {
                _logger.LogException(e.Message, e);
                // Any other failure aborts the task through HandleException.
                HandleException(e);
            }
        }

        private void StartCyclingProcess(object sender, TemperatureLoggingData e)
        {
            _offset = DateTime.Now;
            _isFirstLogMinute = true;
            // The first log fixes the reference point: wall-clock offset, duty counter and duty
            // minute for all later timestamps.
            _firstLogDutyCtr = e.DutyCounter;
            _firstDutyMinutes = e.DutyMinutes;
            _waitForLogToStartCycling.Set();
            // The handler removes itself, so only the first log after SubscribeThermoEvent starts
            // cycling.
            Module.UpdateTemperatureLogs -= StartCyclingProcess; // Start temperature hold till the first log
        }

        private void SubscribeThermoEvent()
        {
            // Must be mirrored by UnsubscribeThermoEvent. OnUpdateTemperatureLogs is added before
            // StartCyclingProcess, so for the first log it runs while the counter is still -1.
            Module.RampingStarted += OnRampingStarted;
            Module.TemperatureReached += OnTemperatureReached;
            Module.ErrorOccurred += OnErrorOccurred;
            Module.UpdateTemperatureLogs += OnUpdateTemperatureLogs;
            Module.UpdateTemperatureLogs += StartCyclingProcess;
            Module.ThermoControllerReStarted += OnThermoControllerReStarted;
        }

        private void UnsubscribeThermoEvent()
        {
            Module.RampingStarted -= OnRampingStarted;
            Module.TemperatureReached -= OnTemperatureReached;
            Module.ErrorOccurred -= OnErrorOccurred;
            Module.UpdateTemperatureLogs -= OnUpdateTemperatureLogs;
            // StartCyclingProcess has usually already removed itself; removing a delegate that is
            // not subscribed has no effect.
            Module.UpdateTemperatureLogs -= StartCyclingProcess;
            Module.ThermoControllerReStarted -= OnThermoControllerReStarted;
        }

        private void UpdateLatestConsolidatedLogsIfNeeded()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Iteration is 1-based here, while _repetition counts from 0.
            int iteration = _repetition + 1;
            if (_latestConsolidatedLogs is not null &&
                _latestConsolidatedLogs.CycleIndex == _cyclingProfileIndex &&
                _latestConsolidatedLogs.Iteration == iteration &&
                _latestConsolidatedLogs.CycleStepIndex == _cyclingStepIndex)
            {
                stopwatch.Stop();
                _logger.LogInfoForLogAnalyzer(
                    $"{BarcodeSection} overshooting - skipping consolidated logs - elapsed in ms: {stopwatch.ElapsedMilliseconds}",
                    GetType().Name);

                return;
            }

            if (_latestConsolidatedLogs is not null)
            {
                // The previous group is archived only when the step, iteration or profile changes,
                // so each step of each repetition gets its own group.
                _consolidatedTempLogs.Add(_latestConsolidatedLogs);
            }

            _latestConsolidatedLogs = new CyclingConsolidatedLogs(_cyclingProfileIndex, _cyclingStepIndex, iteration);

            stopwatch.Stop();
            _logger.LogInfoForLogAnalyzer(
                $"{BarcodeSection} overshooting - elapsed in ms: {stopwatch.ElapsedMilliseconds}", GetType().Name);
        }

        private void WaitForTemperatureToBeReached(float targetTemp)
        {
            // Worst-case distance from the target to either end of the module range. Example:
            // MaxTemp 100, MinAmbientTemp 4, target 95 gives max(5, 91) = 91; MinRampingSpeed 1
            // gives 91 s, and RampingTimeoutPercentage 150 makes it 136.5 s.
            float maxDistanceInDegree = Math.Max(Module.MaxTemp - targetTemp, targetTemp - Module.MinAmbientTemp);
            float timeoutSec = maxDistanceInDegree / Module.MinRampingSpeed;
            timeoutSec = timeoutSec * (Module.ThermoController.RampingTimeoutPercentage / 100f);
            var isReached = _waitForTemperatureToBeReached.WaitOne(TimeSpan.FromSeconds(timeoutSec));
            if (!isReached)
            {
                // The module is faulted before throwing, and CyclingProcess stores the exception
                // and skips the disable and cooldown.
                Module.SetFault(ServiceResponseCode.TemperatureFailedToReachTarget);
                throw new ServiceResponseException(
                    $"Target temperature ({targetTemp}) is not reached after waiting for {timeoutSec} seconds",
                    ServiceResponseCode.TemperatureFailedToReachTarget);
            }
        }

        private void WatchDog(CancellationToken cancellationToken)
        {
            TimeSpan interval = TimeSpan.FromSeconds(1);
            TimeSpan timeout = TimeSpan.FromSeconds(1);

            var sw = Stopwatch.StartNew();
            try
            {
                // Each pass polls status with a one-second timeout, then the temperatures, then
                // waits one second. The loop ends when _keepAlive is false at the top or the token
                // is cancelled during the delay.
                while (_keepAlive)
                {
                    sw.Restart();
                    _logger.LogInfoForLogAnalyzer(
                        $"{BarcodeSection} Keep alive cycling process iteration started on Thread(Id,IsAlive,IsBg,IsOnTP): ({Thread.CurrentThread.ManagedThreadId},{Thread.CurrentThread.IsAlive},{Thread.CurrentThread.IsBackground},{Thread.CurrentThread.IsThreadPoolThread}",
                        GetType().Name);
                    Module.GetThermoStatus(timeout);
                    _logger.LogInfoForLogAnalyzer($"{BarcodeSection} GetThermoStatus takes: {sw.ElapsedMilliseconds}ms", GetType().Name);
                    Module.GetThermoTemperature();
                    _logger.LogInfo($"{BarcodeSection} GetThermoTemperature takes: {sw.ElapsedMilliseconds}ms", GetType().Name);
                    Module.GetThermoCyclerTemperatures();
                    _logger.LogInfo($"{BarcodeSection} GetThermoCyclerTemperatures takes: {sw.ElapsedMilliseconds}ms", GetType().Name);
                    
                    _logger.LogInfoForLogAnalyzer(
                        $"{BarcodeSection} Keep alive cycling process iteration finished in {sw.ElapsedMilliseconds}ms. Thread(Id,IsAlive,IsBg,IsOnTP): ({Environment.CurrentManagedThreadId},{Thread.CurrentThread.IsAlive},{Thread.CurrentThread.IsBackground},{Thread.CurrentThread.IsThreadPoolThread}",
                        GetType().Name);
                    
                    Task.Delay(interval, cancellationToken).Wait(cancellationToken);
                    
                    _logger.LogInfoForLogAnalyzer(
                        $"{BarcodeSection} Keep alive cycling process sleep time ended in {sw.ElapsedMilliseconds}ms. Thread(Id,IsAlive,IsBg,IsOnTP): ({Environment.CurrentManagedThreadId},{Thread.CurrentThread.IsAlive},{Thread.CurrentThread.IsBackground},{Thread.CurrentThread.IsThreadPoolThread}",
                        GetType().Name);
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarn(BarcodeSection + " Keep alive cycling process cancelled.", GetType().Name);
            }
            catch (Exception e)
            {
                _logger.LogException(BarcodeSection + " Keep alive cycling process error " + e.Message, e);
                // HandleException runs on a separate task, so this method can return right away
                // and keepAlive.Wait() in CyclingProcess is not held up.
                Task.Run(() => HandleException(e));
            }
            finally
            {
                sw.Stop();
            }
        }
    }
}
