/*
 * Measures the primer roller pressure arm's travel. On a worker task it homes the arm's Z axis,
 * presses with the task's configured force, and stores the position difference plus the configured
 * offset, rounded to two decimals, in the task. The module is booked for the run. The finally
 * block releases it, stores the result, notifies the end and sets the wait handle, so Abort can
 * block until the run is over. Abort only sets a flag: it skips Calibrate if the run has not
 * reached it, and marks the task Abort if the flag is set before the state is written.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Module.PrimerRoller;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Talbetra.Flash.Common.Logger;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Talbetra.Flash.Driver.Arm;

namespace Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller.Concrete
{
    public class PrimerRollCalibrationCommand :
        CommandBase<PrimerRollCalibrationTask, ICommandNotifier>,
        IAbortableCommand, ICommand
    {
        private readonly IPrimerRollerModule _primerRollerModule;
        private readonly string _logPrefix = "Primer Roller roll calibration:";

        /// <summary>
        /// Set once, when the run ends, and never reset. After one run, WaitOne returns
        /// immediately.
        /// </summary>
        private readonly ManualResetEvent _waitForCommandProcess;
        private bool _aborted;

        public PrimerRollCalibrationCommand(
            PrimerRollCalibrationTask task,
            ICommandNotifier notifier,
            IPrimerRollerModule primer,
            ICSWLogger logger) 
            : base(task, notifier, logger)
        {
            _primerRollerModule = primer;
            _waitForCommandProcess = new ManualResetEvent(false);
        }

        public bool PrimerRollerModuleSensorTriggered { get; set; }
        public PrimerRollCalibrationTask CurrentTask => CommandTask;



        public Task RunAsync()
        {
            // Booking and the start notification happen on the caller's thread, before the worker
            // task starts.
            _primerRollerModule.BookedBy = this;
            NotifyTaskStart();
            var task = Task.Run(() =>
            {
                double? position = null;
                try
                {
                    _logger.LogInfo($"{_logPrefix} start requested");

                    // The abort flag is checked once, before calibrating. Setting it later does
                    // not interrupt Calibrate.
                    if (!_aborted) position = Calibrate();
                    CommandTask.State = _aborted ? TaskState.Abort : TaskState.Successful;
                }
                catch (Exception e)
                {
                    HandleError(e);
                }
                finally
                {
                    _primerRollerModule.BookedBy = null;
                    // PositionResult stays null when the run was aborted before calibrating or
                    // Calibrate threw.
                    CurrentTask.PositionResult = position;
                    NotifyTaskEnd();
                    _waitForCommandProcess.Set();
                }
            });

            return task;
        }

        public void Abort()
        {
            _aborted = true;
            // Waits only when the task state differs from the enum's zero value. Otherwise Abort
            // returns at once after setting the flag.
            if (CommandTask.State != 0) _waitForCommandProcess.WaitOne();
        }

        private double Calibrate()
        {
            var force = CurrentTask.CalibrationSettings.Force;
            _logger.LogInfo($"{_logPrefix} Start calibration by moving PressureArm from position home to position where is pressing with force {force}N.");
            try
            {
                var primerMotor = _primerRollerModule.PressureArm.PressureMotor;
                // Homing first makes the home position the reference that the press position is
                // measured against.
                _primerRollerModule.PressureArm.Home(ArmAxes.Z, true);

                var home = primerMotor.Position;
                var basehome = primerMotor.BasePressureMotor.Position;
                _logger.LogInfo($"{_logPrefix} Roll calibration, position on Home ==  {basehome}steps ({home}units)");
               
                _primerRollerModule.PressureArm.Press(force);
                var press = primerMotor.Position;
                var basepress = primerMotor.BasePressureMotor.Position;
                _logger.LogInfo($"{_logPrefix} Roll calibration, position on 50N press ==  {basepress}steps ({press}units)");

                // Example: home 1.20, press 5.73 and offset 0.10 give 4.53 + 0.10 = 4.63.
                // Math.Round to 2 decimals uses banker's rounding at midpoints.
                var result = press - home;
                return Math.Round(result + CurrentTask.CalibrationSettings.Offset, 2);
            }
            finally
            {
                // StopPress runs even if homing or pressing throws, so the arm is not left
                // pressing.
                _primerRollerModule.PressureArm.StopPress();
                _logger.LogInfo($"{_logPrefix} Finished roll calibration.");
            }
        }
    }
}
