/*
 * Starts a presence-sensor check after validating, in order, four things: that no task is booked,
 * that all modules are idle, that a plate sits in the first slot of the first drawer, and that no
 * module holds a plate and no other drawer slot is occupied.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.PresenceSensorCheckCommand;
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SensorCheck
{
    public sealed class SensorCheckService : ISensorCheckService
    {
        private readonly ISensorCheckCommand _sensorCheckCommand;
        private readonly ICSWLogger _logger;
        private readonly IHardwareInfo _hardwareInfo;

        public SensorCheckService(ICSWLogger logger, IHardwareInfo hardwareInfo, ISensorCheckCommandBuilder sensorCheckCommandBuilder)
        {
            _logger = logger;
            _hardwareInfo = hardwareInfo;
            // The command is created once here and reused for every start.
            _sensorCheckCommand = sensorCheckCommandBuilder.CreateSensorCheckCommand();
        }

        public ServiceResponseCode StartSensorCheck(int totalIterations)
        {
            InstrumentTestValidator testValidator = new InstrumentTestValidator(_logger, _hardwareInfo)
                .ValidateNoRunningTask().ValidateModulesIdle().ValidatePlateAtFirstSlot().ValidateNoPlateElsewhere();
            if (testValidator.Value != ServiceResponseCode.Ok)
            {
                return testValidator.Value;
            }

            // totalIterations is passed through as given.
            _sensorCheckCommand.RunWithIterations(totalIterations);
            return ServiceResponseCode.Ok;
        }
    }
}
