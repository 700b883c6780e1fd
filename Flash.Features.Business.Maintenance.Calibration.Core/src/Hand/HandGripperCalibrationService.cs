/*
 * Calibrates the hand's gripper in three steps: it homes the hand through the imager calibration
 * service, moves the gripper to a requested activated position, and writes that position into the
 * hand module settings and their config file. Before both the move and the save, the position is
 * checked against the min and max held in the same settings object. That object is read from the
 * cache once in the constructor and then changed in place. Failures are logged and returned as
 * ServiceResponseCode values instead of being thrown.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Core.Hand.Concrete;
using Flash.Features.LowLevel.Logging.Abstractions;
using Flash.Module.Hand;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand
{
    public class HandGripperCalibrationService : IHandGripperCalibrationService
    {
        private readonly IHandModule _handModule;
        private readonly IConfigFileSaver _configFileSaver;
        /// <summary>
        /// Read from the cache once. Validate reads its limits from this instance, and
        /// SaveActivatedPosition writes into it.
        /// </summary>
        private readonly HandModuleSettings _handModuleSettings;
        private readonly IImagerCalibrationService _imagerCalibrationService;
        private readonly ICSWLogger _logger;

        public HandGripperCalibrationService(
            IHardwareInfo hardwareInfo,
            IConfigFileSaver configFileSaver,
            ICacheService cacheService,
            IImagerCalibrationService imagerCalibrationService,
            ICSWLogger logger)
        {
            _handModule = hardwareInfo.HandModule;
            _configFileSaver = configFileSaver;
            _handModuleSettings = cacheService.GetHandModuleSettings();
            _logger = logger;
            _imagerCalibrationService = imagerCalibrationService;
        }

        /// <summary>
        /// Homes the hand. If homing succeeded and doUngrip is set, it then opens and closes the
        /// gripper. A failed homing code is returned as is, and the gripper is left alone. An
        /// exception from UnGrip or Grip becomes ProcessFinishedError.
        /// </summary>
        public ServiceResponseCode PrepareHandToCalibration(bool doUngrip)
        {
            var code = _imagerCalibrationService.HomeHand();
            if (code == ServiceResponseCode.Success && doUngrip)
            {
                try
                {
                    _handModule.UnGrip();
                    _handModule.Grip();
                }
                catch (Exception e)
                {
                    _logger.LogException("Cannot ungrip/grip hand properly before calibration", e);
                    return ServiceResponseCode.ProcessFinishedError;
                }
            }

            return code;
        }

        /// <summary>
        /// Moves the gripper to activatedPosition by running a HandGripperCalibrationCommand and
        /// awaiting it. An out-of-range position, or any ArgumentOutOfRangeException from the
        /// command, returns NotAllowedWhenHardwareRunning and leaves the hand without a fault. Any
        /// other exception also puts the hand module into fault.
        /// </summary>
        public async Task<ServiceResponseCode> GripAsync(double activatedPosition)
        {
            try
            {
                Validate(activatedPosition);

                // The ##.# format keeps at most one decimal and drops a leading zero, so 12.34
                // logs as 12.3 and 0.5 as .5.
                _logger.LogInfo($"Hand gripper grip calibration with parameters: [activatedPosition: {activatedPosition:##.#}]");
                var task = new HandGripperCalibrationTask(activatedPosition);
                var command = new HandGripperCalibrationCommand(_handModule, task, null, _logger);
                await command.RunAsync();

                _logger.LogInfo($"Hand gripper grip correctly with parameters: [activatedPosition: {activatedPosition:##.#}]");

                return ServiceResponseCode.Success;
            }
            catch (ArgumentOutOfRangeException e)
            {
                var error = ServiceResponseCode.NotAllowedWhenHardwareRunning;
                _logger.LogException($"During grip hand gripper with parameters: [activatedPosition: {activatedPosition:##.#}] exception occur ({error})", e);
                return error;
            }
            catch (Exception e)
            {
                var error = ServiceResponseCode.ProcessFinishedError;
                _logger.LogException($"During grip hand gripper with parameters: [activatedPosition: {activatedPosition:##.#}] exception occur ({error})", e);
                _handModule.SetFault(error);
                return error;
            }
        }

        /// <summary>
        /// Stores the position rounded to one decimal and writes the hand settings to their config
        /// file, returning the file name and content through the out parameters. Any failure
        /// returns CannotSaveConfigFile with both outs left null, including a position rejected by
        /// Validate.
        /// </summary>
        public ServiceResponseCode SaveActivatedPosition(double activatedPosition, out string? fileName, out string? fileContent)
        {
            fileName = null;
            fileContent = null;
            try
            {
                Validate(activatedPosition);

                // Math.Round uses banker's rounding by default, so 12.26 becomes 12.3 and 12.25
                // becomes 12.2. The in-memory settings keep the new value even if the save below
                // throws.
                _handModuleSettings.GripperSetting.AxisSetting[ArmAxes.Gripper].ValidatedMoveSetting.ActivatedPosition = Math.Round(activatedPosition, 1);
                (fileName, fileContent) = _configFileSaver.SavePartial<HandModuleSettings>(_handModuleSettings, ConfigCacheKey.Hand);
                return ServiceResponseCode.Success;
            }
            catch (Exception e)
            {
                var code = ServiceResponseCode.CannotSaveConfigFile;
                _logger.LogException($"Something went wrong during save Hand.var.json config ({code})", e);
                return code;
            }
        }

        public string GetHandModuleName()
        {
            return _handModule.Name;
        }

        /// <summary>
        /// Accepts the closed range from min to max. With min 10 and max 20, both 10 and 20 pass
        /// while 20.01 throws. A NaN position compares below min and is rejected as well.
        /// </summary>
        private void Validate(double activatedPosition)
        {
            var min = _handModuleSettings.GripperSetting.AxisSetting[ArmAxes.Gripper].ValidatedMoveSetting.MinActivatedPosition;
            var max = _handModuleSettings.GripperSetting.AxisSetting[ArmAxes.Gripper].ValidatedMoveSetting.MaxActivatedPosition;
            if (activatedPosition.CompareTo(min) == -1 || activatedPosition.CompareTo(max) == 1)
            {
                throw new ArgumentOutOfRangeException(nameof(activatedPosition), $"{nameof(activatedPosition)} {activatedPosition:##.#} cannot be outside range <{min:##.#}, {max:##.#}>");
            }
        }
    }
}
