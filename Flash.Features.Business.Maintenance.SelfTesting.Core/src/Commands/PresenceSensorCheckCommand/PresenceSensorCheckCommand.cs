/*
 * Runs a presence-sensor self test: the hand carries one plate through every drawer slot, the
 * primer roller and each thermocycler, storing it, reading that module's plate-present sensor and
 * retrieving it. A run books those modules to this command, checks preconditions, then loops
 * iterations on a background task until the count is reached or Abort cancels the token;
 * simulation mode only waits on timed delays. Every message passes through SendProgressReport,
 * which logs it, flags Error reports as a failure and hands it to a Progress callback that records
 * and forwards it. The closing report is Failed, Aborted or Finished, after which the modules are
 * released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbetra.Flash.Common.Logger;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.PrimerRoller;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Module.Thermocycler;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Utils.Time;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.PresenceSensorCheckCommand
{
    internal sealed class PresenceSensorCheckCommand : CommandBaseWithHandMovement<InstrumentTestsTask, IInstrumentTestNotifier>, ISensorCheckCommand, IInstrumentTestCommand
    {
        /// <summary>
        /// Shown in messages in place of the iteration count when a run has no limit, that is a
        /// total of 0.
        /// </summary>
        private const string INFINITY_SYMBOL = "∞";

        private readonly ICacheService _cacheService;
        private readonly IInstrumentTestNotifier _notifier;

        private readonly IDrawerModule[] _drawerModules;
        private readonly IHandModule _handModule;
        private readonly IPrimerRollerModule _primerRollerModule;
        /// <summary>
        /// Created in the constructor, so Progress&lt;T&gt; captures the constructing thread's
        /// SynchronizationContext; reports are posted to it, or to the thread pool when there is
        /// none, so OnProgressReport may run after SendProgressReport has returned.
        /// </summary>
        private readonly IProgress<InstrumentTestReport> _progressReport;
        private readonly ITCModule[] _thermoCyclerModules;
        /// <summary>
        /// Every report of the current run, in the order OnProgressReport receives them; guarded by
        /// _syncRoot and cleared at the start of each run.
        /// </summary>
        private readonly List<InstrumentTestReport> _result;
        /// <summary>
        /// Not readonly because a cancelled source cannot be reset and is replaced when a new run
        /// starts.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private readonly IDelayer _delayer;
        /// <summary>
        /// True once any Error report is sent in the current run; decides whether the closing
        /// report is Failed. Guarded by _syncRoot.
        /// </summary>
        private bool _failReceived;
        /// <summary>
        /// Guards _result and _failReceived, which the background task, the progress callback and
        /// Abort touch from different threads.
        /// </summary>
        private readonly object _syncRoot = new object();

        public PresenceSensorCheckCommand(IHandModule hand, IPrimerRollerModule primerRollerModule, ITCModule[] thermoCyclerModules, IDrawerModule[] drawerModules, IBarcodeScannerModule barcodeScannerModule, InstrumentTestsTask task, ICSWLogger logger, ICacheService cacheService, IInstrumentTestNotifier notifier, IMessageBus messageBus, IDelayer delayer, IBarcodesTracker barcodesTracker)
            : base(hand, task, null, null, thermoCyclerModules, barcodeScannerModule, logger, messageBus, barcodesTracker)
        {
            _handModule = hand;
            _primerRollerModule = primerRollerModule;
            _thermoCyclerModules = thermoCyclerModules;
            _drawerModules = drawerModules;

            _cacheService = cacheService;
            _notifier = notifier;
            _result = new List<InstrumentTestReport>();
            _progressReport = new Progress<InstrumentTestReport>(OnProgressReport);

            _cancellationTokenSource = new CancellationTokenSource();
            _delayer = delayer;
        }

        public InstrumentTestsTask CurrentTask => base.CommandTask;

        /// <summary>
        /// Each of these three properties reads the instrument settings from the cache on every
        /// access.
        /// </summary>
        private string InstrumentSerial {
            get { return _cacheService.GetInstrumentSettingsJson().GetSerialNumber(); }
        }

        private string InstrumentType {
            get { return _cacheService.GetInstrumentSettingsJson().Type.ToString(); }
        }

        private bool IsSimulation {
            get { return _cacheService.GetInstrumentSettingsJson().InstrumentInterface == InstrumentInterfaceType.Simulation; }
        }

        public System.Collections.Generic.IList<InstrumentTestReport> GetCurrentProgress()
        {
            // Returns a copy taken under the lock, so a caller can enumerate it while the
            // background task keeps adding reports.
            lock (_syncRoot) {
                return _result.ToList();
            }
        }

        /// <summary>
        /// A total of 0 means run until Abort; a negative total skips the start-count message and
        /// is rejected by the precondition check inside RunSensorCheck. The setup and start
        /// messages are sent on the caller's thread before the background task is returned.
        /// </summary>
        public Task RunWithIterations(int totalIterations)
        {
            CreateNewCancellationTokenSourceIfNeeded();

            // Modules are booked here, before the task starts, and released only by RunSensorCheck
            // when it ends or fails its preconditions.
            BookTarget(this);
            NotifyTaskStart();
            SendProgressReport($"Starting Sensor Check for {InstrumentType} instrument, Serial Number : {InstrumentSerial}", InstrumentTestReportType.Log);
            if (totalIterations >= 0) {
                SendProgressReport(totalIterations>0 ? $"[SensorCheck] Starting sensor check for {totalIterations} iterations." : $"[SensorCheck] Starting sensor check for {INFINITY_SYMBOL} iterations.", InstrumentTestReportType.Log);
            }
            return RunSensorCheck(totalIterations, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Same start sequence as RunWithIterations, but always asks for exactly one iteration.
        /// </summary>
        public Task RunAsync()
        {
            CreateNewCancellationTokenSourceIfNeeded();

            BookTarget(this);
            NotifyTaskStart();
            SendProgressReport($"Starting Sensor Check for {InstrumentType} instrument, Serial Number : {InstrumentSerial}", InstrumentTestReportType.Log);
            SendProgressReport("[SensorCheck] Start.", InstrumentTestReportType.Log);
            return RunSensorCheck(1, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Must run before each start: it replaces a source that Abort already cancelled, since a
        /// cancelled CancellationTokenSource stays cancelled, and clears the failure flag and
        /// previous results so the new run is reported on its own.
        /// </summary>
        private void CreateNewCancellationTokenSourceIfNeeded()
        {
            if (_cancellationTokenSource.IsCancellationRequested) {
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
            }
            lock (_syncRoot) {
                _failReceived = false;
                _result.Clear();
            }
        }

        /// <summary>
        /// Decides whether another iteration starts. Cancellation always wins; a total of 0 allows
        /// unlimited iterations; otherwise iterations are numbered from 1, so with a total of 3 the
        /// checks for 1, 2 and 3 pass and the check for 4 returns false.
        /// </summary>
        private bool CanPerformSensorCheck(int currentIteration, int totalIterations, CancellationToken cancellationToken)
        {
            var iterationLimitSet = totalIterations == 0;

            if (cancellationToken.IsCancellationRequested) {
                return false;
            }

            if (iterationLimitSet) {
                return true;
            }

            return currentIteration <= totalIterations;
        }

        private Task RunSensorCheck(int totalIterations, CancellationToken cancellationToken)
        {
            // Because the token is passed to Task.Run, if it is already cancelled when the task is
            // scheduled the delegate never runs, and neither the closing report nor the release of
            // the modules happens.
            Task sensorCheckTask = Task.Run(async () =>
            {
                // All precondition checks run even after one fails, so every problem is reported
                // before the single Failed report.
                bool preReqPass = true;
                // Check pre conditions before running sensor check
                // totalIterations
                if (totalIterations < 0) {
                    SendProgressReport($"[SensorCheck] Unable to start due to amount of the iterations lower than 0.", InstrumentTestReportType.Error);
                    preReqPass = false;
                }

                // Hand Module
                if (HandModule.IsFaulted) {
                    SendProgressReport($"[SensorCheck] Unable to start due to faulted hand module.", InstrumentTestReportType.Error);
                    preReqPass = false;
                }

                // Drawer Module that has IsFaulted true
                if (_drawerModules.Any(dm => dm.IsFaulted)) {
                    SendProgressReport($"[SensorCheck] Unable to start due to faulted drawer module.", InstrumentTestReportType.Error);
                    preReqPass = false;
                }

                // Drawer Module that has CurrentState different than Homed (the drawer module's retracted state)
                if (_drawerModules.Any(dm => dm.CurrentState != DrawerModuleState.Homed)) {
                    SendProgressReport($"[SensorCheck] Unable to start due to one of the drawer is not retracted.", InstrumentTestReportType.Error);
                    SendProgressReport($"[SensorCheck] Please retract the drawer(s) and try again.", InstrumentTestReportType.Error);
                    preReqPass = false;
                }

                // On failed preconditions the loop never runs: the modules booked by the caller
                // are released and the task is marked Aborted.
                if (!preReqPass) {
                    Thread.Sleep(250);
                    SendProgressReport("[SensorCheck] Sensor Check Failed on preconditions check.", InstrumentTestReportType.Failed);
                    BookTarget(null);
                    CommandTask.State = TaskState.Aborted;
                    return;
                }
                // Starts at 1 and is incremented only after an iteration finishes, so
                // currentIteration - 1 is the number of completed iterations however the loop
                // ends.
                int currentIteration = 1;
                try
                {
                    while (CanPerformSensorCheck(currentIteration, totalIterations, cancellationToken))
                    {
                        SendProgressReport(totalIterations>0 ? $"Iteration {currentIteration} of {totalIterations}" : $"Iteration {currentIteration}", InstrumentTestReportType.IterationProgress);
                        SendProgressReport(totalIterations>0 ? $"[SensorCheck] Iteration {currentIteration} out of {totalIterations} started." : $"[SensorCheck] Iteration {currentIteration} out of {INFINITY_SYMBOL} started.", InstrumentTestReportType.Debug);

                        // Simulation takes about 30 seconds per iteration: 27 seconds of delays in
                        // StartSensorCheckForSimulationMock plus 3 more here.
                        if (IsSimulation) {
                            // Simulate the sensor check
                            await StartSensorCheckForSimulationMock(cancellationToken);
                            SendProgressReport("[SensorCheck] Return plate.", InstrumentTestReportType.Debug);
                            await _delayer.DelayAsync(TimeSpan.FromSeconds(3), cancellationToken);
                        } else {

                            // Called without await; inside it cancellation is only checked between
                            // drawer slots and between modules, so Abort takes effect at the next
                            // such check.
                            StartSensorCheck(cancellationToken);
                            // If the task has a drawer plate position, the plate carried through
                            // the check is stored back there at the end of the iteration.
                            if (CommandTask.DrawerPlatePos != null)
                            {
                                SendProgressReport("[SensorCheck] Return plate.", InstrumentTestReportType.Debug);
                                Store(CommandTask.DrawerPlatePos, true);
                            }
                        }
                        SendProgressReport(totalIterations>0 ? $"[SensorCheck] Iteration {currentIteration} out of {totalIterations} finished." : $"[SensorCheck] Iteration {currentIteration} out of {INFINITY_SYMBOL} finished.", InstrumentTestReportType.Debug);
                        currentIteration++;
                    }
                }
                catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                }
                catch (Exception e)
                {
                    SendProgressReport($"[SensorCheck] Self Test Failed. ErrMsg: {e.Message}", InstrumentTestReportType.Error);
                    HandleError(e);
                }
                finally
                {
                    _logger.LogInfo("End.");
                    bool failReceived;
                    // Read under the lock because SendProgressReport and OnProgressReport may set
                    // it from other threads.
                    lock (_syncRoot) { failReceived = _failReceived; }
                    // Failure takes precedence over cancellation. Example: Abort during iteration
                    // 3 after an Error leaves currentIteration at 3, giving 'Completed with
                    // failure after 2 iteration(s)'.
                    if (failReceived) {
                        SendProgressReport($"[SensorCheck] Sensor Check Completed with failure after {currentIteration - 1} iteration(s).", InstrumentTestReportType.Failed);
                    }
                    else {
                        if (_cancellationTokenSource.IsCancellationRequested)
                        {
                            SendProgressReport(totalIterations>0 ? $"[SensorCheck] Sensor Check Stopped after {currentIteration - 1} iteration(s) out of {totalIterations}." : $"[SensorCheck] Sensor Check Stopped after {currentIteration - 1} iteration(s) out of {INFINITY_SYMBOL}.", InstrumentTestReportType.Aborted);
                        }
                        else
                        {
                            // Reached only when the iteration limit ended the loop without any
                            // Error report and without cancellation.
                            SendProgressReport($"[SensorCheck] Sensor Check Completed after {currentIteration-1} iteration(s) out of {totalIterations}.", InstrumentTestReportType.Finished);
                        }
                    }

                    // Every outcome that reaches this block releases the modules and sets the task
                    // state to Aborted.
                    BookTarget(null);
                    CommandTask.State = TaskState.Aborted;
                }
            }, cancellationToken);

            return sensorCheckTask;
        }

        /// <summary>
        /// Sets the booking of the hand, primer roller, every drawer and every thermocycler in one
        /// pass; null clears them all.
        /// </summary>
        private void BookTarget(ICommand command)
        {
            _handModule.BookedBy = command;
            _primerRollerModule.BookedBy = command;
            foreach (var drawerModule in _drawerModules)
            {
                drawerModule.BookedBy = command;
            }

            foreach (var thermocycler in _thermoCyclerModules)
            {
                thermocycler.BookedBy = command;
            }
        }

        public void Abort()
        {
            // Only the first call after a start sends the Warning and cancels; repeated calls just
            // log. SendProgressReport takes _syncRoot again inside this lock, which works because
            // Monitor locks are reentrant on the same thread.
            lock (_syncRoot) {
                _logger.LogInfo("Abort requested");
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    SendProgressReport("=================Sensor Check is being stopped.=================", InstrumentTestReportType.Warning);
                    _cancellationTokenSource.Cancel();
                }
                _logger.LogInfo("Aborted.");
            }
        }

        /// <summary>
        /// Walks every slot of every drawer in order. Only the overall first slot skips the store
        /// step: it is read and retrieved, so the plate picked up there is the one carried to every
        /// later slot and afterwards to the primer roller and thermocyclers.
        /// </summary>
        private void DrawerSensorCheck(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) {
                return;
            }
            // drawerSlotIndex counts slots across all drawers and is not reset per drawer, while i
            // is the slot index within the current drawer; with two 4-slot drawers the second
            // drawer's first slot is labelled 2-5.
            int drawerSlotIndex = 1;
            int drawerIndex = 1;
            foreach (var drawer in _drawerModules)
            {
                for (int i = 0; (i < drawer.SlotCount) && !cancellationToken.IsCancellationRequested; i++)
                {
                    if (drawerSlotIndex != 1)
                    {
                        var handPlateInfo = HandModule.HasPlate();
                        SendProgressReport($"[SensorCheck] {_handModule.Name} BEFORE STORE : Plate {(handPlateInfo ? "" : "NOT")} Present", InstrumentTestReportType.Debug);
                        SendProgressReport($"[SensorCheck] Store plate to Drawer : {drawerIndex}-{drawerSlotIndex}", InstrumentTestReportType.Debug);
                        PlatePositionAtDrawer plateToStorePosition = new PlatePositionAtDrawer(drawer, i);
                        Store(plateToStorePosition, false);
                    }

                    // The sensor is read right after the store, so an absent plate gives an Error
                    // report, which makes the whole run end as Failed.
                    bool plateAtDrawerSensorActive = drawer.IsPlateExist(i);
                    SendProgressReport($"[SensorCheck] Drawer {drawerIndex}-{drawerSlotIndex}: Plate {(plateAtDrawerSensorActive ? "" : "NOT")} Present ", plateAtDrawerSensorActive ? InstrumentTestReportType.Success : InstrumentTestReportType.Error);

                    var handPlateInfoBefore = HandModule.HasPlate();
                    SendProgressReport($"[SensorCheck] {_handModule.Name} BEFORE RETRIEVE : Plate {(handPlateInfoBefore ? "" : "NOT")} Present", InstrumentTestReportType.Debug);
                    SendProgressReport($"[SensorCheck] Retrieve plate from Drawer {drawerIndex}-{drawerSlotIndex} ", InstrumentTestReportType.Debug);
                    var plateToRetrievePosition = new PlatePositionAtDrawer(drawer, i);
                    Retrieve(plateToRetrievePosition, false, false);
                    drawerSlotIndex++;
                }
                drawerIndex++;
            }
        }

        private void OnProgressReport(InstrumentTestReport report)
        {
            // Runs on the context captured by Progress<T>. It sets the failure flag again for
            // Error reports, then records and forwards the report while holding the lock, so
            // GetCurrentProgress sees reports in the order they were recorded.
            lock (_syncRoot) {
                if (report.ReportType == InstrumentTestReportType.Error) {
                    _failReceived = true;
                }
                _result.Add(report);
                _notifier.NotifySelfCheckReport(report);
            }
        }

        private void PrimeRollerSensorCheck(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) {
                return;
            }

            // A faulted primer roller is reported as an Error and skipped, so the plate stays in
            // the hand for the thermocycler step.
            if (_primerRollerModule.IsFaulted) {
                SendProgressReport("[SensorCheck] " + _primerRollerModule.Name + " is in FAULTED state, skipping the module..", InstrumentTestReportType.Error);
                return;
            }

            var handPlateInfo = HandModule.HasPlate();
            SendProgressReport($"[SensorCheck] {_handModule.Name} BEFORE STORE : Plate {(handPlateInfo ? "" : "NOT")} Present", InstrumentTestReportType.Debug);

            // Booked again here even though BookTarget already booked it when the run started.
            _primerRollerModule.BookedBy = this;
            SendProgressReport("[SensorCheck] Store plate to " + _primerRollerModule.Name, InstrumentTestReportType.Debug);
            PlatePosition plateToStorePosition = new PlatePosition(_primerRollerModule);
            Store(plateToStorePosition, false);

            bool plateAtPrimerRollerSensorActive = _primerRollerModule.HasPlate();
            SendProgressReport($"[SensorCheck] {_primerRollerModule.Name} :  Plate {(plateAtPrimerRollerSensorActive ? "" : "NOT")} Present", plateAtPrimerRollerSensorActive ? InstrumentTestReportType.Success : InstrumentTestReportType.Error);

            var handPlateInfoBefore = HandModule.HasPlate();
            SendProgressReport($"[SensorCheck] {_handModule.Name} BEFORE RETRIEVE : Plate {(handPlateInfoBefore ? "" : "NOT")} Present", InstrumentTestReportType.Debug);
            SendProgressReport("[SensorCheck] Retrieve plate from " + _primerRollerModule.Name, InstrumentTestReportType.Debug);
            // Retrieves from the same position object used for the store.
            Retrieve(plateToStorePosition, false, false);
        }

        private void SendProgressReport(string message, InstrumentTestReportType reportType)
        {
            // Sets _failReceived synchronously, before the report is posted, so the closing check
            // in RunSensorCheck sees an Error even if OnProgressReport has not run yet.
            _logger.LogInfo(message);
            if (reportType == InstrumentTestReportType.Error) {
                lock (_syncRoot) { _failReceived = true; }
            }
            _progressReport.Report(new InstrumentTestReport(message, reportType, false));
        }

        private void StartSensorCheck(CancellationToken cancellationToken)
        {
            // The order is drawers, primer roller, thermocyclers, so the plate taken from the
            // first drawer slot visits each in turn; each step checks cancellation itself.
            if (cancellationToken.IsCancellationRequested) {
                return;
            }
            DrawerSensorCheck(cancellationToken);
            PrimeRollerSensorCheck(cancellationToken);

            ThermoCyclerSensorCheck(cancellationToken);
        }

        private async Task StartSensorCheckForSimulationMock(CancellationToken cancellationToken)
        {
            // Sends the same stage messages as a real check without moving any module; the token
            // is passed to every delay.
            if (cancellationToken.IsCancellationRequested) {
                return;
            }

            SendProgressReport("[SensorCheck] SIMULATION - Testing drawer started", InstrumentTestReportType.Debug);
            await _delayer.DelayAsync(TimeSpan.FromSeconds(6), cancellationToken);
            SendProgressReport("[SensorCheck] SIMULATION - Testing drawer finished", InstrumentTestReportType.Debug);
            await _delayer.DelayAsync(TimeSpan.FromSeconds(3), cancellationToken);
            SendProgressReport("[SensorCheck] SIMULATION - Testing Primer Roller started", InstrumentTestReportType.Debug);
            await _delayer.DelayAsync(TimeSpan.FromSeconds(6), cancellationToken);
            SendProgressReport("[SensorCheck] SIMULATION - Testing Primer Roller finished", InstrumentTestReportType.Debug);
            await _delayer.DelayAsync(TimeSpan.FromSeconds(3), cancellationToken);
            SendProgressReport("[SensorCheck] SIMULATION - Testing Thermocycler", InstrumentTestReportType.Debug);
            await _delayer.DelayAsync(TimeSpan.FromSeconds(6), cancellationToken);
            SendProgressReport("[SensorCheck] SIMULATION - Testing Thermocycler finished", InstrumentTestReportType.Debug);
            await _delayer.DelayAsync(TimeSpan.FromSeconds(3), cancellationToken);
        }

        private void ThermoCyclerSensorCheck(CancellationToken cancellationToken)
        {
            // Unlike the other checks, cancellation is tested before each module instead of once
            // at entry, and a faulted thermocycler is reported as an Error and skipped while the
            // remaining ones are still tested.
            foreach (var thermoCyclerModule in _thermoCyclerModules) {
                if (cancellationToken.IsCancellationRequested) {
                    break;
                }

                if (thermoCyclerModule.IsFaulted) {
                    SendProgressReport("[SensorCheck] " + thermoCyclerModule.Name + " is in FAULTED state, skipping the module..", InstrumentTestReportType.Error);
                    continue;
                }

                var handPlateInfo = HandModule.HasPlate();
                SendProgressReport($"[SensorCheck] {_handModule.Name} BEFORE STORE : Plate {(handPlateInfo ? "" : "NOT")} Present", InstrumentTestReportType.Debug);

                PlatePosition position = new PlatePosition(thermoCyclerModule);
                SendProgressReport("[SensorCheck] Store plate to " + thermoCyclerModule.Name, InstrumentTestReportType.Debug);
                Store(position, true);

                bool plateAtThermoCyclerSensorActive = thermoCyclerModule.HasPlate();
                SendProgressReport($"[SensorCheck] {thermoCyclerModule.Name} :  Plate {(plateAtThermoCyclerSensorActive ? "" : "NOT")} Present", plateAtThermoCyclerSensorActive ? InstrumentTestReportType.Success : InstrumentTestReportType.Error);

                var handPlateInfoBefore = HandModule.HasPlate();
                SendProgressReport($"[SensorCheck] {_handModule.Name} BEFORE RETRIEVE : Plate {(handPlateInfoBefore ? "" : "NOT")} Present", InstrumentTestReportType.Debug);
                SendProgressReport("[SensorCheck] Retrieve plate from " + thermoCyclerModule.Name, InstrumentTestReportType.Debug);
                Retrieve(position, true, true);
            }
        }
    }
}
