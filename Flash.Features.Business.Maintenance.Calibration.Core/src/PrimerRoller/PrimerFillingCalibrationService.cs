/*
 * Exposes start, poll, save and cancel for the filling calibration, using the maintenance command
 * container as the only state shared between calls. StartCalibration validates the module and
 * launches a PrimerFillingCalibrationCommand. GetCurrentCalibrationState reports on that command.
 * SaveCalibration writes the computed home offset to the configuration and to the motor, then
 * drops the command. CancelCalibration aborts the command if it is running and drops it. A
 * finished command stays registered until it is saved or cancelled.
 */
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller.Concrete;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Sensor;
using Flash.Configuration;

namespace Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller
{
	public class PrimerFillingCalibrationService : IPrimerFillingCalibrationService
	{
		private readonly IConfigFileSaver _configFileSaver;
		private readonly ICacheService _cacheService;
		private readonly IHardwareInfo _hardwareInfo;
		private readonly ICSWLogger _logger;
		private readonly IMaintenanceCommandContainer _commandContainer;

		/// <summary>
		/// Read from the cache service on every access instead of being kept in a field.
		/// </summary>
		private PrimerRollerModuleSettings ModuleSettings => _cacheService.GetPrimerRollerModuleSettings();
		private readonly Flash.Module.PrimerRoller.IPrimerRollerModule _primerRollerModule;

		public PrimerFillingCalibrationService(
			IInstrumentModules modules,
			IHardwareInfo hardwareInfo,
			ICSWLogger logger,
			IMaintenanceCommandContainer commandContainer,
			ICacheService cacheService,
			IConfigFileSaver configFileSaver
			)
		{
			_hardwareInfo = hardwareInfo;
			_logger = logger;
			_commandContainer = commandContainer;
			_cacheService = cacheService;
			_configFileSaver = configFileSaver;
			_primerRollerModule = modules.PrimerRoller;
		}

		public ServiceResponseCode StartCalibration()
		{
			// Held until the method returns, so it covers every check and the registration of the
			// new command.
			using var releaseModules = _hardwareInfo.ModulesLock.Lock();

			// A finished but unsaved command still counts here, so a new run needs a save or a
			// cancel first.
			var concretePrimerCommand = _commandContainer.GetCommand<PrimerFillingCalibrationCommand>();
			if (concretePrimerCommand != null)
			{
				return ServiceResponseCode.DuplicateCalibrationCommand;
			}

			if (!ValidationHelper.AreModulesHealthy(new IModule[] { _primerRollerModule }, out var errCode))
			{
				return errCode;
			}

			if (_primerRollerModule.Booked)
			{
				return ServiceResponseCode.ModuleBooked;
			}

			// A sensor read error is returned before the presence value is used.
			var hasPlate = _primerRollerModule.HasPlate(out var errCode2);

			if (errCode2 != ServiceResponseCode.Success)
			{
				return errCode2;
			}

			if (hasPlate == false)
			{
				return ServiceResponseCode.PlateNotPresentInModule;
			}

			var task = new PrimerFillingCalibrationTask(_cacheService.GetFillingCalibrationSettings());
			concretePrimerCommand = new PrimerFillingCalibrationCommand(task, null, _primerRollerModule, ModuleSettings, _logger);
			// Registered before RunAsync so that a poll or cancel issued right after it finds the
			// command.
			_commandContainer.SetCommand(concretePrimerCommand);

			// Not awaited: Success means only that the run started, and its outcome is read later
			// through GetCurrentCalibrationState.
			concretePrimerCommand.RunAsync();

			return ServiceResponseCode.Success;
		}

		public FillingCalibrationState GetCurrentCalibrationState()
		{
			var concretePrimerCommand = _commandContainer.GetCommand<PrimerFillingCalibrationCommand>();

			if (concretePrimerCommand is not null && concretePrimerCommand.PrimerRollerModuleSensorTriggered == false)
			{
				(_primerRollerModule.PlatePresenceSensor.BaseSensor as TrueFalseSensorSimulator)?
					.SetValueDelayed(true, new TimeSpan(0, 0, 20));
				concretePrimerCommand.PrimerRollerModuleSensorTriggered = true;
			}

			// With no command held, IsCalibrating is false, Status is Success and Result is null.
			return new FillingCalibrationState(
                IsCalibrating: concretePrimerCommand is not null,
                IsPlateDetected: _primerRollerModule.PlatePresenceSensor.LatestPlatePresence,
                IsUnClamped: _primerRollerModule.CurrentState == PrimerRollerModuleState.PlateDetected,
                Status: concretePrimerCommand?.CurrentTask.ErrorCode ?? ServiceResponseCode.Success,
                Result: concretePrimerCommand?.CurrentTask.PlungerCalibratedHomeOffsetInMillimeters);
		}

		public string GetPrimerModuleName()
		{
			return _primerRollerModule.Name;
		}

		public ServiceResponseCode SaveCalibration(out string? fileName, out string? content)
		{
			var concretePrimerCommand = _commandContainer.GetCommand<PrimerFillingCalibrationCommand>();
			fileName = null;
			content = null;

			if (concretePrimerCommand is null)
			{
				return ServiceResponseCode.CalibrationCommandNotFound;
			}

			var currentTask = concretePrimerCommand.CurrentTask;
			// Only a Successful run is saved; a failed or cancelled command stays registered until
			// CancelCalibration removes it.
			if (currentTask.State != TaskState.Successful)
			{
				return ServiceResponseCode.CalibrationCommandNotSuccessful;
			}

			try
			{
				var currentFillArmPosition = _primerRollerModule.GetCurrentFillArmPosition();
				var currentFillArmPositionN = _primerRollerModule.GetCurrentFillArmPositionN();
				_logger.LogInfo($"Fill Arm position when saving: {currentFillArmPositionN} (native), {currentFillArmPosition} (mm)");

				var fillingMotorSettings =
					ModuleSettings.PlungerSetting.AxisSetting[Talbetra.Flash.Driver.Arm.ArmAxes.Motor0];
				// Convert.ToInt16 rounds to the nearest value with halves going to even, so 1150.5
				// becomes 1150 and 1151.5 becomes 1152. Values outside -32768..32767 throw, which
				// ends in SaveCalibrationFileFailed.
				var homeOffsetShort = Convert.ToInt16(currentTask.PlungerCalibratedHomeOffsetInMotorSteps);
				_logger.LogInfo($"Home offset calculated: {homeOffsetShort}");

				// The settings object is updated first, then the partial config is saved, then the
				// motor gets the same value. The command is dropped only after all three succeed,
				// so any failure leaves it for another save attempt.
				fillingMotorSettings.Firmware.HomeOffset = homeOffsetShort;
				(fileName, content) = _configFileSaver.SavePartial(ModuleSettings, ConfigCacheKey.PrimerRollerModuleSetting);
				_logger.LogInfo($"Partial config updated: {ConfigCacheKey.PrimerRollerModuleSetting}");

				_primerRollerModule.SetFillArmHomeOffset(homeOffsetShort);
				_logger.LogInfo($"SetHomeOffset to motor.");

				_commandContainer.AbandonCommand<PrimerFillingCalibrationCommand>();
			}
			catch (Exception e)
			{
				_logger.LogError($"Save calibration changes failed, key: {ConfigCacheKey.PrimerRollerModuleSetting}", e);
				return ServiceResponseCode.SaveCalibrationFileFailed;
			}

			try
			{
				// In its own try block: a failed date update is only logged, and the save still
				// reports Success.
				_primerRollerModule.UpdateCalibrationDate();
			}
			catch (Exception e)
			{
				_logger.LogError("Update statistics failed.", e);
			}

			return ServiceResponseCode.Success;
		}

		public ServiceResponseCode CancelCalibration()
		{
			var concretePrimerCommand = _commandContainer.GetCommand<PrimerFillingCalibrationCommand>();
			if (concretePrimerCommand is null)
			{
				return ServiceResponseCode.CalibrationCommandNotFound;
			}

			if (concretePrimerCommand.CurrentTask.State == TaskState.Ongoing)
			{
				// Abort blocks until the background run ends, so the command is not dropped while
				// its run is still active.
				concretePrimerCommand.Abort();
			}

			// A command in any other state is dropped without an abort.
			_commandContainer.AbandonCommand<PrimerFillingCalibrationCommand>();
			return ServiceResponseCode.Success;
		}
	}
}
