/*
 * Base class for plate-processing commands that run a protocol on one process module, with the
 * hand bringing the plate there. The constructor prepares the cancellation sources and a reset
 * event, and records the plate's origin module. BookModule reserves the module, the hand and the
 * origin. A derived RunAsync does the work and is expected to end in AfterCommandExecution, which
 * releases the bookings and sets the event. Abort blocks on that event, so it returns only once
 * the run signals completion, or, on instrument shutdown, once AfterRetrieveAndStorePlate sets it.
 */
using Flash.Common;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Common;
using Flash.Module.Hand;
using Flash.Module.Thermocycler;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal
{
    public abstract class PrimerThermocyclerImagerCommandBase<TTask, TModule, TModuleState, TNotifier> : CommandBaseWithHandMovement<TTask, TNotifier>, IAbortableCommand, IPCRCommand, INormalProtocolCommand
        where TTask : ProgressiveTaskBase
        where TModule : IModuleWithStatistics<TModuleState>
        where TNotifier : ITriggerNotifier
    {
        /// <summary>
        /// Cancelled only by InstrumentShutdownAbort; AfterRetrieveAndStorePlate checks it to
        /// decide whether to release a waiting Abort.
        /// </summary>
        protected readonly CancellationTokenSource SoftwareShutdownTokenSource;
        /// <summary>
        /// Created here and disposed in CleanUp; this class never cancels it, so any cancellation
        /// is left to derived commands.
        /// </summary>
        protected readonly CancellationTokenSource TokenSource;
        protected readonly TModule Module;
        protected TimeSpan ElapsedCommandTime;
        protected bool AbortedDuringTransport;
        /// <summary>
        /// True while the module itself is working; Abort calls AbortSpecificModule only when it is
        /// set, and AfterCommandExecution clears it.
        /// </summary>
        protected bool ProcessRunning;
        /// <summary>
        /// Stays null when the plate already sits on the process module, so booking and unbooking
        /// then skip it.
        /// </summary>
        protected IModule PlateOrigin;
        
        /// <summary>
        /// Starts unset; Abort waits on it, AfterCommandExecution sets it, and
        /// AfterRetrieveAndStorePlate sets it only during shutdown.
        /// </summary>
        protected ManualResetEvent WaitForCommandProcess;
        protected abstract ServiceResponseCode TaskAbortedErrorCode { get; }

        public abstract Task RunAsync();
        
        protected abstract void AbortSpecificModule();

        protected PrimerThermocyclerImagerCommandBase(
            IHandModule handModule,
            TTask task,
            PlatePosition currentPlatePos,
            TModule module,
            TNotifier taskStateChangeInvoke,
            IEnumerable<ITCModule> thermoCyclerModules,
            IBarcodeScannerModule barcodeScannerModule,
            ICSWLogger logger,
            IMessageBus? messageBus, 
            IBarcodesTracker barcodeTracker) : base(handModule, task, taskStateChangeInvoke, currentPlatePos, thermoCyclerModules, barcodeScannerModule, logger, messageBus, barcodeTracker)
        {
            Module = module;
            TokenSource = new CancellationTokenSource();
            SoftwareShutdownTokenSource = new CancellationTokenSource();
            AbortedDuringTransport = false;
            ProcessRunning = false;
            WaitForCommandProcess = new ManualResetEvent(false);
            
            // Reference comparison: a plate already on the process module leaves PlateOrigin null,
            // so that module is not booked a second time as the origin.
            if (!ReferenceEquals(currentPlatePos.Module, module))
            {
                PlateOrigin = currentPlatePos.Module;
            }
            
            ElapsedCommandTime = TimeSpan.Zero;
        }

        public ProgressiveTaskBase PCRTask => CommandTask;

        public TaskWithPlateBase ProtocolTask => CommandTask;

        protected virtual string BarcodeSection
            => $"[Barcode:{CommandTask.PlateInfo.Barcode}]";

        public virtual void Abort()
        {
            // The flag is set before the wait so the running work can observe it; the caller then
            // blocks with no timeout until WaitForCommandProcess is set.
            Aborted = true;
            if (ProcessRunning)
            {
                AbortSpecificModule();
            }

            WaitForCommandProcess.WaitOne();
        }

        public virtual void InstrumentShutdownAbort()
        {
            // Cancelled before Abort so that AfterRetrieveAndStorePlate, reached while Abort is
            // waiting, sees the shutdown and sets the event.
            SoftwareShutdownTokenSource?.Cancel();
            Abort();
        }

        protected void CleanUp()
        {
            // Call only after the run and any Abort have finished, since both Abort and
            // AfterCommandExecution use the event disposed here.
            TokenSource?.Dispose();
            SoftwareShutdownTokenSource?.Dispose();
            WaitForCommandProcess?.Dispose();
        }

        protected void UnBookPlateOrigin()
        {
            if (PlateOrigin != null)
            {
                // Clearing PlateOrigin makes a second call do nothing, so AfterCommandExecution
                // can call it even after an earlier release.
                PlateOrigin.BookedBy = null;
                PlateOrigin = null;
            }
        }

        /// <summary>
        /// Books the process module, the hand and the module the plate comes from for this command.
        /// </summary>
        protected void BookModule()
        {
            Module.BookedBy = this;
            HandModule.BookedBy = this;
            if (PlateOrigin != null)
            {
                PlateOrigin.BookedBy = this;
            }
        }

        /// <summary>
        /// Frees what the command still holds, reports the task's final state and lets a waiting Abort return.
        /// </summary>
        protected void AfterCommandExecution()
        {
            ProcessRunning = false;
            Module.BookedBy = null;
            // The hand is freed only if this command still owns it, leaving it alone when another
            // command has booked it meanwhile.
            if (ReferenceEquals(HandModule.BookedBy, this))
            {
                HandModule.BookedBy = null;
            }

            UnBookPlateOrigin();
            // The final state is reported before Set, so it is out before a blocked Abort returns.
            NotifyTaskEnd();
            WaitForCommandProcess.Set();
        }

        protected void AfterRetrieveAndStorePlate()
        {
            // Statistics are saved on every call, whether or not a shutdown is in progress.
            Module.SaveStatistics();
            if (SoftwareShutdownTokenSource.Token.IsCancellationRequested)
            {
                // We only set WaitForProcess if software shutdown because transport failure happen in different thread
                // so this method can be run in different thread. Because of that setting
                // WaitForProcess is unreliable if it is not software shutdown because transport failure
                WaitForCommandProcess.Set();
                _logger.LogInfo("WaitForCommandProcess was set");
            }
        }
    }
}
