/*
 * Runs the primer roller's filling (plunger) motor calibration on a background task. It drives the
 * fill arm toward a destination at a dedicated travel current and expects a position error when
 * the arm skips, then derives a new home offset from where the arm stopped. RunAsync books the
 * module and calls Calibrate. Its finally block releases the module, stores the results on the
 * task and signals completion. Abort sets a flag that Calibrate checks before moving; unless the
 * task is Idle, Abort then blocks on the reset event until that finally block has run.
 */
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Module.PrimerRoller;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Motor;

namespace Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller.Concrete
{
    public class PrimerFillingCalibrationCommand : CommandBase<PrimerFillingCalibrationTask, ICommandNotifier>,
        IAbortableCommand, ICommand
    {
        private readonly IPrimerRollerModule _primerRollerModule;
        /// <summary>
        /// Starts unsignalled and is set once RunAsync's background work ends, so a waiting Abort
        /// returns only after the results and the module booking are settled.
        /// </summary>
        private readonly ManualResetEvent _waitForCommandProcess;
        private readonly PrimerRollerModuleSettings _moduleSettings;
        /// <summary>
        /// Written by Abort from another thread but read only before the move starts, so a move
        /// already under way runs to its end.
        /// </summary>
        private bool _aborted;
        private readonly string _logPrefix = "Primer Roller filling calibration:";

        public PrimerFillingCalibrationCommand(PrimerFillingCalibrationTask task,
        	ICommandNotifier notifier,
        	IPrimerRollerModule primer,
            PrimerRollerModuleSettings moduleSettings,
        	ICSWLogger logger) : base(task, notifier, logger)
        {
            _primerRollerModule = primer;
            _moduleSettings = moduleSettings;
            _waitForCommandProcess = new ManualResetEvent(false);
        }

		/// <summary>
		/// The service sets this on its first state poll, so the simulated plate sensor is
		/// scheduled at most once per command.
		/// </summary>
		public bool PrimerRollerModuleSensorTriggered { get; set; }
		public PrimerFillingCalibrationTask CurrentTask => CommandTask;

		public void Abort()
		{
			_aborted = true;
			// Waits only when the task has left Idle; it then blocks until RunAsync's finally
			// block sets the event.
			if (CommandTask.State != TaskState.Idle)
			{
				_waitForCommandProcess.WaitOne();
			}
		}

		public Task RunAsync()
		{
			// Booking happens on the caller's thread before the background work starts, so the
			// module already reads as booked when RunAsync returns.
			_primerRollerModule.BookedBy = this;
			NotifyTaskStart();
			return Task.Run(() =>
			{
				_logger.LogInfo($"{_logPrefix} start requested");
				double? offsetInMotorSteps = null;
				double? calibratedHomeOffsetInMillimeters = null;

				try
				{
					if (!_aborted)
					{
						(calibratedHomeOffsetInMillimeters, offsetInMotorSteps) = Calibrate();
					}

					// An abort that arrives after Calibrate has returned still gives Cancelled,
					// but the computed offsets are still written in the finally block.
					CommandTask.State = _aborted ? TaskState.Cancelled : TaskState.Successful;
				}
				catch (Exception e)
				{
					HandleError(e);
				}
				finally
				{
					// Results are written even after an error or an abort; they stay null whenever
					// Calibrate did not return values.
					_primerRollerModule.BookedBy = null;
					CommandTask.PlungerCalibratedHomeOffsetInMillimeters = calibratedHomeOffsetInMillimeters;
					CommandTask.PlungerCalibratedHomeOffsetInMotorSteps = offsetInMotorSteps;
					NotifyTaskEnd();

					// Releases any Abort call that is waiting on this command.
					_waitForCommandProcess.Set();
				}
			});
		}

		private (double? calibratedHomeOffsetInMillimeters, double? offsetInMotorSteps) Calibrate()
		{
			// Gets current travel current
			var storedCurrent = _primerRollerModule.GetCurrentFillArmTravelCurrent();

			// Sets new travel current for the calibration
			var calibrationSettings = CurrentTask.CalibrationSettings;
			var calibrationTravelCurrent = calibrationSettings.MotorTravelCurrent;
			_logger.LogInfo($"{_logPrefix} Set travel current to {calibrationTravelCurrent}");
			_primerRollerModule.SetFillArmTravelCurrent(calibrationTravelCurrent);

			// An abort here restores the original current and returns no result, so the arm never
			// moves.
			if (_aborted)
			{
				_primerRollerModule.SetFillArmTravelCurrent(storedCurrent);
				return (null, null);
			}

			var destination = calibrationSettings.Destination; // In real unit
			var velocity = calibrationSettings.Velocity;
			var acceleration = calibrationSettings.Acceleration;
			_logger.LogInfo($"{_logPrefix} Start calibration by moving to {destination} and wait for skip event.");

			// Millimetres start at 0 but steps start at null; only the steps value shows whether
			// the skip branch ran.
			double? calibratedHomeOffsetInMillimeters = 0;
			double? offsetInMotorSteps = null;
			try
			{
				// A move that completes normally means failure, because only PosErrorOnMove leads
				// to a result. Other arm errors propagate, and the finally block still restores
				// the current.
				_primerRollerModule.FillCalibration(new FlashMotorTarget(destination, velocity, acceleration));
			}
			catch (ArmException e) when (e.ErrCode == MotorErrorCode.PosErrorOnMove)
			{
				// fault happens when skip sensor is triggered while moving
				_logger.LogInfo(
					$"{_logPrefix} {nameof(MotorErrorCode)}.{nameof(MotorErrorCode.PosErrorOnMove)} error has been thrown " +
					$"during the plunger/filling motor calibration");

				// Calculates offset
				var offsetInMillimeters = calibrationSettings.Offset;
				double offset = _primerRollerModule.GetFillArmNativeDistance(offsetInMillimeters);
				double postSkipPosition = _primerRollerModule.GetCurrentFillArmPosition();
				double postSkipPositionN = _primerRollerModule.GetCurrentFillArmPositionN();
				// Example: the arm stops at 12.5 mm (1250 native) and the offset is 2 mm (200
				// native). This gives 10.5 mm and 1050 steps before the existing home offset is
				// added.
				calibratedHomeOffsetInMillimeters = postSkipPosition - offsetInMillimeters;
				offsetInMotorSteps = postSkipPositionN - offset;
				_logger.LogInfo(
					$"{_logPrefix} Calculated following skip position: {offsetInMotorSteps} (native)," +
					$" {calibratedHomeOffsetInMillimeters} (mm)");

				// Existing home offset based on cache
				var fillingMotorSettings =
					_moduleSettings.PlungerSetting.AxisSetting[Talbetra.Flash.Driver.Arm.ArmAxes.Motor0];
				short existingHomeOffset = fillingMotorSettings.Firmware.HomeOffset;
				double motorSteps = fillingMotorSettings.PositionMapper.UnitPerStep;
				// The firmware home offset is in native steps, and UnitPerStep converts it; for
				// example, 100 steps at 0.01 mm per step is 1 mm.
				double existingHomeOfsetInMillimeters = existingHomeOffset * motorSteps;
				_logger.LogInfo(
					$"{_logPrefix} Current homeOffset: {existingHomeOffset} (native), {existingHomeOfsetInMillimeters} (mm)");

				// Updates all values with existing home offset
				calibratedHomeOffsetInMillimeters += existingHomeOfsetInMillimeters;
				// Continuing the example, an existing offset of 100 steps gives 11.5 mm and 1150
				// steps.
				offsetInMotorSteps += existingHomeOffset;
				_logger.LogInfo(
					$"{_logPrefix} Returning value updated with previous homeOffset: {offsetInMotorSteps} (native)," +
					$" {calibratedHomeOffsetInMillimeters} (mm)");

				// Clears the position fault the skip left on the arm before control leaves the
				// handler.
				_primerRollerModule.FillArm.ClearFaults();
			}
			finally
			{
				// Runs after success, after the skip and after any other exception, so the
				// calibration current is always restored.
				_primerRollerModule.SetFillArmTravelCurrent(storedCurrent);
			}

			// Reached with null only when the move ended without PosErrorOnMove; the thrown
			// exception goes to RunAsync's catch.
			if (offsetInMotorSteps is null)
			{
				// Home offset cannot be calculated
				var message = $"{_logPrefix} Filling motor did not skip after moving to {destination}.";
				var exception = new ServiceResponseException(message, ServiceResponseCode.PrimerFillingMotorSkipFailed);
				_logger.LogError(message, exception);
				throw exception;
			}

			return (calibratedHomeOffsetInMillimeters, offsetInMotorSteps);
		}
	}
}
