/*
 * Exposes start, poll, save and cancel for the primer roller's roll position calibration, keeping
 * its PrimerRollCalibrationCommand in the maintenance command container between calls.
 * StartCalibration validates the module and launches the command, GetCurrentCalibrationState
 * reports the measured position, and CancelCalibration aborts a running command and drops it.
 * SaveCalibration turns the task's PositionResult into a Roller0 coordinate, generates sequences
 * from the cached roll sequence template and writes out only the roll calibration sequence.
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
using Flash.Common.Coordinate;

namespace Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller
{
	public class PrimerRollCalibrationService : IPrimerRollCalibrationService
	{
		private readonly IConfigFileSaver _configFileSaver;
		private readonly ICacheService _cacheService;
		private readonly IHardwareInfo _hardwareInfo;
		private readonly ICSWLogger _logger;
		private readonly IMaintenanceCommandContainer _commandContainer;
		private readonly Flash.Module.PrimerRoller.IPrimerRollerModule _primerRollerModule;

		public PrimerRollCalibrationService(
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
			// command.
			using var releaseModules = _hardwareInfo.ModulesLock.Lock();

			// A finished but unsaved command still blocks a new start until it is saved or
			// cancelled.
			var concreteRollerCalibrationCommand = _commandContainer.GetCommand<PrimerRollCalibrationCommand>();
			if (concreteRollerCalibrationCommand != null)
			{
				return ServiceResponseCode.DuplicateRollCalibrationCommand;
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

			var task = new PrimerRollCalibrationTask(_cacheService.GetRollCalibrationSettings());
			// Unlike the filling command, this command receives no module settings.
			concreteRollerCalibrationCommand = new PrimerRollCalibrationCommand(task, null, _primerRollerModule, _logger);
			// Registered before RunAsync so that an immediate poll or cancel finds it.
			_commandContainer.SetCommand(concreteRollerCalibrationCommand);

			// Not awaited; Success reports only that the run started.
			concreteRollerCalibrationCommand.RunAsync();

			return ServiceResponseCode.Success;
		}

		public RollCalibrationState GetCurrentCalibrationState()
		{
			var concretePrimerCommand = _commandContainer.GetCommand<PrimerRollCalibrationCommand>();

			if (concretePrimerCommand is not null && concretePrimerCommand.PrimerRollerModuleSensorTriggered == false)
			{
				(_primerRollerModule.PlatePresenceSensor.BaseSensor as TrueFalseSensorSimulator)?
					.SetValueDelayed(true, new TimeSpan(0, 0, 20));
				concretePrimerCommand.PrimerRollerModuleSensorTriggered = true;
			}

			return new RollCalibrationState(
				IsCalibrating: concretePrimerCommand is not null,
				IsPlateDetected: _primerRollerModule.PlatePresenceSensor.LatestPlatePresence,
				IsUnClamped: _primerRollerModule.CurrentState == PrimerRollerModuleState.PlateDetected,
				Status: concretePrimerCommand?.CurrentTask.ErrorCode ?? ServiceResponseCode.Success,
				Result: concretePrimerCommand?.CurrentTask.PositionResult);
		}

		public string GetPrimerModuleName()
		{
			return _primerRollerModule.Name;
		}

		public ServiceResponseCode SaveCalibration(out string fileName, out string content)
		{
			var concretePrimerCommand = _commandContainer.GetCommand<PrimerRollCalibrationCommand>();
			fileName = null;
			content = null;

			if (concretePrimerCommand is null)
			{
				return ServiceResponseCode.RollCalibrationCommandNotFound;
			}

			var currentTask = concretePrimerCommand.CurrentTask;
			// Only a Successful run is saved; any other state is left for CancelCalibration.
			if (currentTask.State != TaskState.Successful)
			{
				return ServiceResponseCode.RollCalibrationCommandNotSuccessful;
			}

			try
			{
				var sequenceTemplates = _cacheService.GetPrimerRollerRollSequenceTemplate();
				// PositionResult is read with the null-forgiving operator, so a null value throws
				// and is reported as SaveCalibrationFileFailed.
				var coordinate = new Coordinates(new Dictionary<Axis, double>
				{
					{ Axis.Roller0, currentTask.PositionResult!.Value }
				});
				var sequences = MechanicalResultSequenceGenerator.GenerateSequences(sequenceTemplates, "PrimerRoller", "", coordinate);
				(fileName, content) = _configFileSaver.Save(sequences[SequenceCacheKey.PrimerRollerRollCalibration], SequenceCacheKey.PrimerRollerRollCalibration);

				_logger.LogInfo($"Calibration result saved to sequence: {SequenceCacheKey.PrimerRollerRollCalibration}, " +
					$"PositionWithPlate: {currentTask.PositionResult!.Value}");

				// The command is dropped only after the file is saved, so a failed save can be
				// retried.
				_commandContainer.AbandonCommand<PrimerRollCalibrationCommand>();
			}
			catch (Exception e)
			{
				_logger.LogError($"Saving sequence failed, key: {SequenceCacheKey.PrimerRollerRollCalibration}.", e);
				return ServiceResponseCode.SaveCalibrationFileFailed;
			}

			return ServiceResponseCode.Success;
		}

		public ServiceResponseCode CancelCalibration()
		{
			var concretePrimerCommand = _commandContainer.GetCommand<PrimerRollCalibrationCommand>();
			if (concretePrimerCommand is null)
			{
				return ServiceResponseCode.RollCalibrationCommandNotFound;
			}

			if (concretePrimerCommand.CurrentTask.State == TaskState.Ongoing)
			{
				// Abort blocks until the background run ends before the command is dropped.
				concretePrimerCommand.Abort();
			}

			// A command in any other state is dropped without an abort.
			_commandContainer.AbandonCommand<PrimerRollCalibrationCommand>();
			return ServiceResponseCode.Success;
		}
	}
}
