/*
 * Moves a plate into the primer-roller module, then runs clamping, roll preparation, optional
 * filling, rolling and homing on it, reporting progress through the notifier and the log. RunAsync
 * chains two stages. A background transfer retrieves the plate unless it already sits in an
 * imager, then stores it into this command's module. A continuation runs PrimeAndRoll only if
 * nothing aborted or interrupted the transfer, and then sets the final task state. Aborting spans
 * two threads: AbortSpecificModule waits until PrimeAndRoll signals that filling is over, aborts
 * the module, and signals back so PrimeAndRoll can rethrow any failure from the abort.
 */
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.Debugging.ExecutionTimeCounters;
using Flash.Features.Debugging.ExecutionTimeCounters.Extensions;
using Flash.Features.Debugging.ExecutionTimeCounters.SafeWrapper;
using Flash.Helpers.Debugging.ExecutionTimeCounters;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Hand;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Flash.Utils;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Motor;
using Flash.Storages.PlateStore.Abstractions;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.PrimeAndRollCommand
{
    public class PrimeAndRollCommand : PrimerThermocyclerImagerCommandBase<PrimeAndRollTask, IPrimerRollerModule, PrimerRollerModuleState, ITriggerNotifier>
    {
        /// <summary>
        /// Set by AbortSpecificModule once Module.Abort has returned or thrown. After an abort,
        /// PrimeAndRoll waits on it so the command does not end before the module abort does.
        /// </summary>
        private readonly ManualResetEventSlim _abortProcess;
        /// <summary>
        /// Set by PrimeAndRoll after clamping, preparation and filling, and AbortSpecificModule
        /// blocks until then, so the module is only aborted during rolling or homing. It is never
        /// reset.
        /// </summary>
        private readonly ManualResetEventSlim _waitForAbortableProcess;
        /// <summary>
        /// Carries an exception thrown by Module.Abort on the aborting thread over to PrimeAndRoll,
        /// which rethrows it on the command thread.
        /// </summary>
        private Exception? _abortException;

        public PrimeAndRollCommand(IPrimerRollerModule primerRollerModule,
            IHandModule handModule,
            PrimeAndRollTask task,
            PlatePosition currentPlatePos,
            ITriggerNotifier notifier,
            IEnumerable<ITCModule> thermoCyclerModules,
            IBarcodeScannerModule barcodeScannerModule,
            ICSWLogger logger, IMessageBus messageBus, IBarcodesTracker barcodesTracker) : base(handModule, task, currentPlatePos, primerRollerModule, notifier, thermoCyclerModules, barcodeScannerModule, logger, messageBus, barcodesTracker)
        {
            _waitForAbortableProcess = new ManualResetEventSlim(false);
            _abortProcess = new ManualResetEventSlim(false);
        }

        /// <summary>
        /// Error code this command gives the base class for an aborted task.
        /// </summary>
        protected override ServiceResponseCode TaskAbortedErrorCode => ServiceResponseCode.PrimeAndRollAborted;

        /// <summary>
        /// Books the module, notifies transport start and starts the root time counter before
        /// returning. The returned task is the continuation, so awaiting it covers transfer,
        /// processing and the final state.
        /// </summary>
        public override Task RunAsync()
        {
            BookModule();

            _logger.LogInfoForLogAnalyzer($"{BarcodeSection} Start. {TaskState.WaitingTriggerFromPost}");
            NotifyTransportStart();

            ExecutionTimeCounter execTimeCounter = new ExecutionTimeCounter();
            var safeExecutionTimeCounter = new SafeExecutionTimeCounter(execTimeCounter);
            var primingRollingCommandCounter = safeExecutionTimeCounter.StartRootCounter("Prime and Roll Command", "total-primeAndRoll-command-all");

            return Task.Run(() =>
            {
                try
                {
                    // When the plate's current module is an imager, Retrieve is skipped and only
                    // Store runs. Any other module type is retrieved first.
                    var needRetrieve = CurrentPlatePosition.Module.ModuleType != ModuleType.Imager;
                    _logger.LogInfoForLogAnalyzer($"{BarcodeSection} {(needRetrieve ? "Retrieve plate from" : "No need to retrieve. Plate already in")} " +
                        $"{CurrentPlatePosition}");

                    if (needRetrieve)
                    {
                        using (primingRollingCommandCounter.StartSubCounterScope($"Retrieve plate from {CurrentPlatePosition.Module.Name}", "plate-retrieve"))
                            Retrieve(CurrentPlatePosition, false);
                    }

                    // The plate's origin is released before the store, whether or not a retrieve
                    // happened.
                    UnBookPlateOrigin();

                    // The destination is this command's own module.
                    var nextPlatePos = new PlatePosition(Module);

                    _logger.LogInfoForLogAnalyzer($"{BarcodeSection} Store plate to {nextPlatePos}");
                    using (primingRollingCommandCounter.StartSubCounterScope($"Store plate to {nextPlatePos}", "plate-store"))
                        Store(nextPlatePos, false);
                }
                catch (Exception ex)
                {
                    // Transport failures are logged and handed to HandleTransportError instead of
                    // rethrown, so the continuation still runs and decides from Aborted and
                    // Interrupted whether to process.
                    _logger.LogException(ex.Message, ex);
                    HandleTransportError(ex);
                }
                finally
                {
                    AfterRetrieveAndStorePlate();
                }
            }, SoftwareShutdownTokenSource.Token).ContinueWith(task =>
            {
                // The continuation runs whatever the transfer's outcome, but it does not run if
                // the shutdown token is already cancelled when it would start.
                try
                {
                    // Returning here still runs the finally block, so AfterCommandExecution and
                    // the end log happen and the deactivated state is kept.
                    if (CommandTask.State == TaskState.Deactivated) return;

                    if (Aborted)
                    {
                        // this property flag is used to indicate the failure of pre-checking plate transfer in order to
                        // notify to FE that the instrument can't move on for the next iteration.
                        AbortedDuringTransport = true;
                    }
                    if (!Aborted && !Interrupted)
                    {
                        ProcessRunning = true;
                        _logger.LogInfoForLogAnalyzer($"{BarcodeSection} Start. {TaskState.ProcessRunning}");
                        NotifyTaskStart();
                        try
                        {
                            using (var primeAndRollCounter = primingRollingCommandCounter.StartSubCounterScope("PrimeAndRoll process", "prime-and-roll-process"))
                                PrimeAndRoll(primeAndRollCounter);
                        }
                        finally
                        {
                            // The timing report is produced only when the process ran; a transfer
                            // that ended aborted or interrupted never finishes the root counter
                            // here.
                            _logger.LogInfo($"{BarcodeSection}. " +
                                            $"PrimingRolling - estimated step time: {TimeSpan.FromMilliseconds(CommandTask.TaskProgressInfo.EstimatedTotalStepTime)}");

                            primingRollingCommandCounter.FinishCounting();
                            safeExecutionTimeCounter.FinishAndGenerateReport(_logger);
                        }
                    }

                    // Worked cases: an abort seen before processing sets AbortedDuringTransport
                    // and gives Failure. An abort raised during rolling does not set that flag
                    // here, so it gives Aborted. Otherwise the state is Interrupted or Finished.
                    CommandTask.State = Aborted ?
                                     AbortedDuringTransport ? TaskState.Failure : TaskState.Aborted :
                                     Interrupted ? TaskState.Interrupted : TaskState.Finished;
                }
                catch (Exception ex)
                {
                    // This also catches an abort exception rethrown from PrimeAndRoll.
                    _logger.LogException(ex.Message, ex);
                    HandleError(ex);
                }
                finally
                {
                    AfterCommandExecution();
                    _logger.LogInfoForLogAnalyzer($"{BarcodeSection} End ({CommandTask.State}).");
                }
            }, SoftwareShutdownTokenSource.Token);
        }

        public override void InstrumentShutdownAbort()
        {
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Abortion due to instrument shut down requested.");
            base.InstrumentShutdownAbort();
        }

        protected override void AbortSpecificModule()
        {
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Abort requested.");
            _logger.LogInfoForLogAnalyzer(BarcodeSection + " wait for abort process.");
            // Blocks until PrimeAndRoll has finished filling, so clamping, preparation and filling
            // are never cut off by Module.Abort.
            _waitForAbortableProcess.Wait();
            try
            {
                Module.Abort();
            }
            catch (Exception ex)
            {
                // Stored instead of thrown, so _abortProcess is still set and PrimeAndRoll is not
                // left waiting.
                _abortException = ex;
            }
            _abortProcess.Set();

            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Aborted.");
        }

        protected void PrimeAndRoll(ITimeSubCounterCreator counterCreator)
        {
            // Releases the hand before triggering the next task, so this command no longer holds
            // it while the module works.
            HandModule.BookedBy = null;

            Notifier.TriggerProcessNextTask();

            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Start clamping");
            using (counterCreator.StartSubCounterScope("Module.Clamp()", "clamp"))
            {
                Module.Clamp();
            }

            _logger.LogInfoForLogAnalyzer(BarcodeSection + " Preparing to roll");
            using (counterCreator.StartSubCounterScope("Module.PrepareToRoll()", "roll-preparation"))
            {
                Module.PrepareToRoll();
            }

            // With an automatic sealer no fill step runs, and the waypoints go unused.
            if (!CommandTask.IsAutomaticSealerUsed)
            {
                _logger.LogInfoForLogAnalyzer(BarcodeSection + " Start filling");
                using (counterCreator.StartSubCounterScope("Module.Fill()", "fill"))
                {
                    Module.Fill(CommandTask.Waypoints.ToArray());
                }
            }
            else
            {
                _logger.LogInfoForLogAnalyzer(BarcodeSection + " Filling skipped. Automatic sealer profile chosen.");
            }

            // From here AbortSpecificModule may call Module.Abort, which can then run at the same
            // time as Roll or Home.
            _waitForAbortableProcess.Set();
            // Each step is skipped once Aborted is set. An abort seen before rolling skips both
            // steps, and one during rolling skips homing.
            Execute(() =>
            {
                _logger.LogInfoForLogAnalyzer(BarcodeSection + " Start rolling");
                using (counterCreator.StartSubCounterScope("Module.Roll()", "roll"))
                {
                    Module.Roll(CommandTask.PlateInfo.MicroplateReference.Roller);
                }
            });
            Execute(() =>
            {
                _logger.LogInfoForLogAnalyzer(BarcodeSection + " Homing module");
                using (counterCreator.StartSubCounterScope("Module.Home()", "home"))
                {
                    Module.Home();
                }
            });

            // Waiting here makes sure Module.Abort has completed before the command ends. An
            // exception it threw is rethrown into the continuation's catch.
            if (Aborted)
            {
                _abortProcess.Wait();
                if (_abortException != null)
                {
                    throw _abortException;
                }
            }


            void Execute(Action action)
            {
                if (Aborted) return;
                action.Invoke();
            }
        }

        private void SetTaskErrorCodeToAborted()
        {
            CommandTask.ErrorCode = ServiceResponseCode.PrimeAndRollAborted;
        }
    }
}
