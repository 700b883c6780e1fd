/*
 * Runs the thermocycler's adjustment maintenance as a command whose work happens on a thread-pool
 * task. RunAsync books the module, enables the cartridge, starts the adjustment and then blocks
 * until a completion event, an error event, a cancellation or the configured timeout. The module's
 * completion and error handlers update CommandTask and signal the ManualResetEventSlim fields that
 * the waiting thread watches. On its first call, Cancel sets the token and waits until the run's
 * finally block signals _waitForFinishedEvent. Every progress push goes through ReportChanges,
 * which serializes notifier calls on _sync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Module.Thermocycler;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.ThermoController;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler.Concrete;

public class ThermocycleAdjustmentCommand : CommandBase<TcMaintenanceTask, ITriggerNotifier>, ICommand
{
    private const string BUS_TOPIC_CYCLER_ADJUSTMENT = "CyclerAdjustment";
    /// <summary>
    /// Monitor is reentrant, so StartAdjustmentProcess can call ReportChanges while it already
    /// holds this lock.
    /// </summary>
    private readonly object _sync = new();
    /// <summary>
    /// Set by the completion handler and watched at index 0 in both WaitAny calls.
    /// </summary>
    private readonly ManualResetEventSlim _waitForMaintenanceCompleteEvent = new(false);
    private readonly string _logPrefix;
    private readonly ThermocycleCalibrationSettings _settings;
    private readonly IMaintenanceCommandNotifier _notifier;
    private readonly ITCModule _tcModule;
    /// <summary>
    /// Its token's wait handle is index 2 of the first WaitAny, and RunAsync also checks it once
    /// after the cartridge is enabled.
    /// </summary>
    private readonly CancellationTokenSource _cancellationSource = new();
    /// <summary>
    /// Set by OnErrorOccurred and watched at index 1 in both WaitAny calls.
    /// </summary>
    private readonly ManualResetEventSlim _errorOccurred = new(false);
    /// <summary>
    /// Set in RunAsync's finally block, so Cancel returns only after the module is released and the
    /// handlers are detached.
    /// </summary>
    private readonly ManualResetEventSlim _waitForFinishedEvent = new(false);

    public ThermocycleAdjustmentCommand(
        ITCModule tcModule,
        ThermocycleCalibrationSettings setting,
        TcMaintenanceTask task,
        IMaintenanceCommandNotifier notifier,
        ICSWLogger logger
    ) : base(task, null, logger)
    {
        _settings = setting;
        _tcModule = tcModule;
        _notifier = notifier;
        _logPrefix = $"{tcModule.Name} adjustment: ";
    }

    /// <summary>
    ///     Gets the current calibration progress task.
    /// </summary>
    public TcMaintenanceTask CurrentTask => CommandTask;

    /// <inheritdoc />
    public Task RunAsync()
    {
        // Booking happens before the background task starts, so the module is already marked as
        // taken when RunAsync returns.
        _tcModule.BookedBy = this;

        NotifyTaskStart();
        ReportChanges();

        return Task.Run(() =>
        {
            _logger.LogInfo($"{_logPrefix} start requested.");
            _waitForFinishedEvent.Reset();

            // Handlers are attached before the adjustment starts, so a completion or error raised
            // right after StartCyclerMaintenance is not missed.
            SubscribeAdjustmentEvent();
            var watchDog = new TcMaintenanceWatchDog(
                _tcModule,
                CommandTask,
                ReportChanges
            );

            try
            {
                TcMaintenanceHelper.EnableCartridge(_tcModule);
                _logger.LogInfo($"{_logPrefix} cartridge enabled.");
                // A cancel that arrives while the cartridge is being enabled ends the run as
                // Aborted without starting the adjustment, and the finally block still cleans up.
                if (_cancellationSource.IsCancellationRequested)
                {
                    CommandTask.State = TaskState.Aborted;
                    ReportChanges();
                    return;
                }

                watchDog.Start();
                StartAdjustmentProcess();
                WaitUntilFinishOrCancelOrError(watchDog);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
            finally
            {
                // Handlers are detached and the watchdog disposed before the booking is cleared
                // and Cancel is released.
                UnSubscribeAdjustmentEvent();
                watchDog.Dispose();
                _tcModule.BookedBy = null;
                _waitForFinishedEvent.Set();
                _logger.LogInfo($"{_logPrefix} end with status: {CommandTask.State}");
            }
        });
    }

    /// <inheritdoc />
    public Task Cancel()
    {
        return Task.Run(() =>
        {
            _logger.LogInfo($"{_logPrefix} abort requested");

            // A second Cancel call finds the token already cancelled, skips the wait and returns
            // at once.
            if (!_cancellationSource.IsCancellationRequested)
            {
                _cancellationSource.Cancel();
            
                _logger.LogInfo($"{_logPrefix} abort waiting for _calibrationProcess");
                _waitForFinishedEvent.Wait(); // block until the calibration process finished
            }

            _logger.LogInfo($"{_logPrefix} abort finished.");
        });
    }

    private void WaitUntilFinishOrCancelOrError(TcMaintenanceWatchDog watchDog)
    {
        _logger.LogInfo($"{_logPrefix} waiting processes to finish.");

        // WaitAny returns the index of the first signalled handle: 0 for completion, 1 for error,
        // 2 for cancel, or WaitHandle.WaitTimeout if none is set within _settings.Timeout.
        var resultIndex = WaitHandle.WaitAny(new[]
        {
            _waitForMaintenanceCompleteEvent.WaitHandle,
            _errorOccurred.WaitHandle,
            _cancellationSource.Token.WaitHandle
        }, _settings.Timeout);

        watchDog.Stop();

        // This tests the token rather than resultIndex, so a cancel that arrives just after
        // completion also enters here. The second wait then returns at once, because the
        // completion event stays set.
        if (_cancellationSource.IsCancellationRequested)
        {
            // The completion handler clears IsProcessing, so the abort is sent only while the
            // adjustment is still running on the cycler.
            if (CurrentTask.TaskProgressReport.IsProcessing == true)
            {
                _logger.LogInfo($"{_logPrefix} abort begin");
                _tcModule.AbortCyclerMaintenance(CyclerMaintenanceType.MAINTENANCE_TYPE_ADJUSTMENT);
            }

            _logger.LogInfo($"{_logPrefix} abort requested, waiting for other processes to finish.");
            // The second wait leaves out the token handle, which is already set, and gives the
            // aborted adjustment another full timeout to report completion or an error.
            resultIndex = WaitHandle.WaitAny(new[]
            {
                _waitForMaintenanceCompleteEvent.WaitHandle,
                _errorOccurred.WaitHandle
            }, _settings.Timeout);
        }

        // Only the last wait counts. For example, a cancel (index 2) followed by a completion
        // (index 0) leaves resultIndex at 0, so the cycler is restarted.
        var isTimedOut = resultIndex == WaitHandle.WaitTimeout;
        if (isTimedOut)
        {
            CommandTask.ErrorCode = ServiceResponseCode.HardwareError;
            CommandTask.State = TaskState.Error;
            // A timeout fails the task with HardwareError, faults the module itself and skips the
            // restart.
            _tcModule.SetFault(ServiceResponseCode.HardwareError);

            ReportChanges();
        }
        else
        {
            // Every signalled outcome (finished, error or aborted) ends with a thermocycler
            // restart.
            TcMaintenanceHelper.RestartThermoCycler(_tcModule);
        }

        _logger.LogInfo($"{_logPrefix} wait finished {(isTimedOut ? "by timeout" : $"by process finished: {resultIndex}")}. Task state: {CommandTask.State}");
    }

    private void ReportChanges()
    {
        lock (_sync)
        {
            _notifier.ReportMaintenanceProgress(BUS_TOPIC_CYCLER_ADJUSTMENT, CommandTask.TaskProgressReport);
        }
    }

    private void StartAdjustmentProcess()
    {
        _logger.LogInfo($"{_logPrefix} starting.");

        lock (_sync)
        {
            // This flag is set before the start command, and the cancel path checks it before
            // sending an abort.
            CommandTask.TaskProgressReport.IsProcessing = true;
            ReportChanges();
            
            _tcModule.StartCyclerMaintenance(CyclerMaintenanceType.MAINTENANCE_TYPE_ADJUSTMENT);

            // The lock is held through this sleep of MaxStartupTime milliseconds, so ReportChanges
            // calls from other threads, such as the event handlers, block until startup ends.
            Thread.Sleep(TimeSpan.FromMilliseconds(_settings.MaxStartupTime));

            _tcModule.GetCartridgeSerialNumber();
        }

        _logger.LogInfo($"{_logPrefix} starting - succeed. State {CommandTask.State}");
    }

    private void OnCyclerMaintenanceAdjustmentCompleted(object sender, CyclerMaintenanceCompletedEventArgs e)
    {
        _logger.LogInfo($"{_logPrefix} maintenance complete event received: {e.ProcessID} which is part of {e.Type} process.");

        // Completions of other maintenance types are only logged. A completion of type EVERYTHING
        // also ends the adjustment.
        if (e.Type is CyclerMaintenanceType.MAINTENANCE_TYPE_ADJUSTMENT or CyclerMaintenanceType.MAINTENANCE_TYPE_EVERYTHING)
        {
            CurrentTask.TaskProgressReport.IsProcessing = false;

            // when aborted the process is finished abruptly, the tc process return this event after it
            if (_cancellationSource.IsCancellationRequested)
            {
                CommandTask.State = TaskState.Aborted;
                CurrentTask.TaskProgressReport.IsFinished = false;
            }
            else
            {
                CommandTask.State = TaskState.Finished;
                CurrentTask.TaskProgressReport.ProgressPercentage = 100;
                CurrentTask.TaskProgressReport.IsFinished = true;
            }

            ReportChanges();
            // This releases index 0 of whichever WaitAny is pending, and the manual-reset event
            // stays set for any later wait.
            _waitForMaintenanceCompleteEvent.Set();
        }
    }

    private void OnErrorOccurred(object sender, ServiceResponseCode e)
    {
        _logger.LogInfo($"{_logPrefix} error event received {e}");

        // The error is recorded before the event is signalled, so the waiting thread sees Error
        // state. It then takes the path without a timeout and restarts the cycler.
        CommandTask.ErrorCode = e;
        CommandTask.State = TaskState.Error;
        ReportChanges();
        _errorOccurred.Set();
    }

    private void SubscribeAdjustmentEvent()
    {
        _tcModule.CyclerMaintenanceCompleted += OnCyclerMaintenanceAdjustmentCompleted!;
        _tcModule.ErrorOccurred += OnErrorOccurred!;
    }

    private void UnSubscribeAdjustmentEvent()
    {
        // Detached at the end of every run, so later events from the same module cannot change
        // this command's task.
        _tcModule.CyclerMaintenanceCompleted -= OnCyclerMaintenanceAdjustmentCompleted!;
        _tcModule.ErrorOccurred -= OnErrorOccurred!;
    }
}
