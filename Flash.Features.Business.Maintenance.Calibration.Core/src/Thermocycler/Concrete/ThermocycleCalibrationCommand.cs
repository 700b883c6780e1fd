/*
 * Runs the thermocycler's calibration maintenance as a background command and records a
 * calibration result on the task. The result holds the cycler serial from construction, the
 * cartridge serial read after the cartridge is enabled, and the outputs calculated when the
 * calibration completes. RunAsync enables the cartridge, starts calibration, then waits for
 * completion, error, cancel or timeout, while the module's event handlers set the task state and
 * signal the events it waits on. Cancel sets the token and waits until the run's finally block has
 * released the module. ReportChanges serializes progress pushes on _sync, which the startup
 * sequence and the completion handler also hold.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Module.Thermocycler;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.ThermoController;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler.Concrete;

public class ThermocycleCalibrationCommand : CommandBase<TcMaintenanceTask, ITriggerNotifier>, ICommand
{
    private const string BUS_TOPIC_CYCLER_CALIBRATION = "CyclerCalibration";
    /// <summary>
    /// Held through the startup sleep and while the completion handler updates the task. It is
    /// reentrant, so ReportChanges can run inside it.
    /// </summary>
    private readonly object _sync = new();
    private readonly string _logPrefix;
    private readonly IThermocyclerCalibrationOutputService _calibrationOutputService;
    private readonly ThermocycleCalibrationSettings _settings;
    private readonly IMaintenanceCommandNotifier _notifier;
    private readonly ITCModule _tcModule;
    /// <summary>
    /// Signalled by OnErrorOccurred and watched at index 1 of both waits.
    /// </summary>
    private readonly ManualResetEventSlim _errorOccurred = new(false);
    /// <summary>
    /// Signalled by the completion handler and watched at index 0 of both waits.
    /// </summary>
    private readonly ManualResetEventSlim _waitForMaintenanceCompleteEvent = new(false);
    /// <summary>
    /// Set in RunAsync's finally block; the first Cancel call blocks on it.
    /// </summary>
    private readonly ManualResetEventSlim _waitForFinishedEvent = new(false);
    /// <summary>
    /// Its token handle is index 2 of the first wait, and RunAsync also checks it once before
    /// starting calibration.
    /// </summary>
    private readonly CancellationTokenSource _cancellationSource = new();

    public ThermocycleCalibrationCommand(
        ITCModule tcModule,
        ThermocycleCalibrationSettings setting,
        TcMaintenanceTask task,
        IMaintenanceCommandNotifier notifier,
        IThermocyclerCalibrationOutputService calibrationOutputService,
        ICSWLogger logger
    ) : base(task, null, logger)
    {
        _calibrationOutputService = calibrationOutputService;
        _settings = setting;
        _notifier = notifier;
        _tcModule = tcModule;
        _logPrefix = $"{tcModule.Name} calibration:";

        // The cycler serial is read from the controller at construction, so the result exists on
        // the task before RunAsync. The cartridge serial and the outputs are filled in later.
        CurrentTask.CalibrationResult = new()
        {
            CyclerSerialNumber = tcModule.ThermoController.GetSerialNumber()
        };
    }

    /// <summary>
    ///     Gets the current calibration task.
    /// </summary>
    public TcMaintenanceTask CurrentTask => CommandTask;

    /// <inheritdoc />
    public Task RunAsync()
    {
        // Set before the task starts and cleared in the finally block, so the module stays booked
        // for the whole run, failures included.
        _tcModule.BookedBy = this;

        NotifyTaskStart();
        ReportChanges();

        return Task.Run(() =>
        {
            _logger.LogInfo($"{_logPrefix} start requested.");
            _waitForFinishedEvent.Reset();

            // Subscribed before calibration starts, so early completion or error events reach the
            // handlers.
            SubscribeEvent();
            var watchDog = new TcMaintenanceWatchDog(
                _tcModule,
                CurrentTask,
                ReportChanges
            );

            try
            {
                TcMaintenanceHelper.EnableCartridge(_tcModule);
                // The cartridge serial is read only after EnableCartridge returns; if enabling
                // throws, it stays unset and the exception goes to HandleError.
                CurrentTask.CalibrationResult.CartridgeSerialNumber = _tcModule.GetCartridgeSerialNumber();
                _logger.LogInfo($"{_logPrefix} cartridge enabled.");
                // A cancel during cartridge enabling ends the run as Aborted before the watchdog
                // or the calibration starts.
                if (_cancellationSource.IsCancellationRequested)
                {
                    CommandTask.State = TaskState.Aborted;
                    ReportChanges();
                    return;
                }

                watchDog.Start();

                StartCalibrationProcess();
                WaitUntilFinishOrCancelOrError(watchDog);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
            finally
            {
                // Unsubscribing, disposing the watchdog and unbooking all happen before the
                // finished event is set, so a returning Cancel sees a released module.
                UnSubscribeEvent();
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

            // Only the first call cancels and waits; later calls return right away.
            if (!_cancellationSource.IsCancellationRequested)
            {
                _cancellationSource.Cancel();
                
                _logger.LogInfo($"{_logPrefix} abort waiting for finish event");
                _waitForFinishedEvent.Wait(); // block until the calibration process finished
            }

            _logger.LogInfo($"{_logPrefix} abort finished.");
        });
    }

    private void WaitUntilFinishOrCancelOrError(TcMaintenanceWatchDog watchDog)
    {
        _logger.LogInfo($"{_logPrefix} waiting processes to finish.");

        // The first wait returns 0 for completion, 1 for error, 2 for cancel, or
        // WaitHandle.WaitTimeout after _settings.Timeout.
        var resultIndex = WaitHandle.WaitAny(new[]
        {
            _waitForMaintenanceCompleteEvent.WaitHandle,
            _errorOccurred.WaitHandle,
            _cancellationSource.Token.WaitHandle
        }, _settings.Timeout);

        watchDog.Stop();

        // This tests the token, not resultIndex, so a cancel that arrives just after completion
        // still enters here. The second wait then returns immediately, because the completion
        // event remains set.
        if (_cancellationSource.IsCancellationRequested)
        {
            // The completion handler clears IsProcessing, so AbortCyclerMaintenance is sent only
            // while the calibration is still running.
            if (CurrentTask.TaskProgressReport.IsProcessing == true)
            {
                _logger.LogInfo($"{_logPrefix} abort begin");
                _tcModule.AbortCyclerMaintenance(CyclerMaintenanceType.MAINTENANCE_TYPE_CALIBRATION);
            }

            _logger.LogInfo($"{_logPrefix} abort requested, waiting for other processes to finish.");
            // The second wait drops the already-set token handle and allows another full timeout
            // for the aborted calibration to report completion or an error.
            resultIndex = WaitHandle.WaitAny(new[]
            {
                _waitForMaintenanceCompleteEvent.WaitHandle,
                _errorOccurred.WaitHandle
            }, _settings.Timeout);
        }

        // resultIndex comes from the last wait made. For example, a cancel (2) then a completion
        // (0) yields 0, so the cycler is restarted rather than faulted.
        var isTimedOut = resultIndex == WaitHandle.WaitTimeout;
        if (isTimedOut)
        {
            CommandTask.ErrorCode = ServiceResponseCode.HardwareError;
            CommandTask.State = TaskState.Error;
            // A timeout marks both the task and the module with HardwareError and skips the
            // restart.
            _tcModule.SetFault(ServiceResponseCode.HardwareError);

            ReportChanges();
        }
        else
        {
            // Completion, error and abort all end with a thermocycler restart.
            TcMaintenanceHelper.RestartThermoCycler(_tcModule);
        }

        _logger.LogInfo($"{_logPrefix} wait finished {(isTimedOut ? "by timeout" : $"by process finished: {resultIndex}")}. Task state: {CommandTask.State}");
    }

    private void ReportChanges()
    {
        lock (_sync)
        {
            // Each call pushes the full current progress report under the calibration topic.
            _notifier.ReportMaintenanceProgress(BUS_TOPIC_CYCLER_CALIBRATION, CommandTask.TaskProgressReport);
        }
    }

    private void StartCalibrationProcess()
    {
        _logger.LogInfo($"{_logPrefix} starting.");

        lock (_sync)
        {
            // This flag is set before the start command, and the cancel path checks it before
            // sending an abort.
            CurrentTask.TaskProgressReport.IsProcessing = true;

            ReportChanges();
            _tcModule.StartCyclerMaintenance(CyclerMaintenanceType.MAINTENANCE_TYPE_CALIBRATION);
            // Sleeping MaxStartupTime milliseconds inside the lock delays every ReportChanges call
            // and the completion handler's state update until startup is over.
            Thread.Sleep(TimeSpan.FromMilliseconds(_settings.MaxStartupTime));
        }
        _logger.LogInfo($"{_logPrefix} starting - succeed. State {CommandTask.State}");
    }

    private void OnCyclerMaintenanceCompleted(object sender, CyclerMaintenanceCompletedEventArgs e)
    {
        _logger.LogInfo($"{_logPrefix} maintenance complete event received: {e.ProcessID} which is part of {e.Type} process.");

        // Only calibration completions count here. Other types, including EVERYTHING, are only
        // logged.
        if (e.Type == CyclerMaintenanceType.MAINTENANCE_TYPE_CALIBRATION)
        {
            // The lock keeps these task updates from interleaving with the startup sequence or
            // with a concurrent ReportChanges.
            lock (_sync)
            {
                CurrentTask.TaskProgressReport.IsProcessing = false;

                // A completion after a cancel is recorded as Aborted, with no outputs calculated
                // and no calibration date stored.
                if (_cancellationSource.IsCancellationRequested)
                {
                    CommandTask.State = TaskState.Aborted;
                    CurrentTask.TaskProgressReport.IsFinished = false;
                }
                else
                {
                    // Outputs are calculated from the completion event arguments. The module's
                    // calibration date is updated only on this path, a completion without a
                    // cancel.
                    CurrentTask.CalibrationResult.MaintenanceOutputs = _calibrationOutputService.Calculate(e);
                    CommandTask.State = TaskState.Finished;
                    CurrentTask.TaskProgressReport.ProgressPercentage = 100;
                    CurrentTask.TaskProgressReport.IsFinished = true;
                    _tcModule.UpdateCalibrationDate();
                }
            }

            // Reported after the lock is released; ReportChanges takes the lock again itself.
            ReportChanges();
            // Wakes the waiting thread at index 0, and the manual-reset event stays set for the
            // wait that follows a cancel.
            _waitForMaintenanceCompleteEvent.Set();
        }
    }

    private void OnErrorOccurred(object sender, ServiceResponseCode e)
    {
        _logger.LogInfo($"{_logPrefix} error event received {e}");

        // The error is recorded before the event is signalled, so the waiting thread finds Error
        // state. It then ends without a timeout and restarts the cycler.
        CommandTask.ErrorCode = e;
        CommandTask.State = TaskState.Error;
        ReportChanges();
        _errorOccurred.Set();
    }

    private void SubscribeEvent()
    {
        _tcModule.CyclerMaintenanceCompleted += OnCyclerMaintenanceCompleted!;
        _tcModule.ErrorOccurred += OnErrorOccurred!;
    }

    private void UnSubscribeEvent()
    {
        // Detached at the end of every run, so later events from the module cannot change this
        // task.
        _tcModule.CyclerMaintenanceCompleted -= OnCyclerMaintenanceCompleted!;
        _tcModule.ErrorOccurred -= OnErrorOccurred!;
    }
}
