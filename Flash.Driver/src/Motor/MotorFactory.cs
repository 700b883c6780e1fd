/*
 * Builds a FlashMotor from a MotorSetting by picking the concrete IMotor from setting.Type and
 * wrapping it. Only the Teldedex motor takes the provider's InstrumentFunction; the simulator
 * needs only the setting and logger.
 */
using System;
using Flash.Common.Configuration.Device;
using Flash.Driver.PressureMotor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.Simulation;

namespace Flash.Driver.Motor
{
    public class MotorFactory
    {
        private readonly ITeldedexDependenciesProvider _dependenciesProvider;
        private readonly ICSWLogger _logger;

        public MotorFactory(ITeldedexDependenciesProvider dependenciesProvider, ICSWLogger logger)
        {
            _dependenciesProvider = dependenciesProvider;
            _logger = logger;
        }

        public FlashMotor Create(MotorSetting setting)
        {
            IMotor motor;
            switch (setting.Type)
            {
                case MotorTypes.Teldedex:
                    motor = new TeldedexMotor(_dependenciesProvider.InstrumentFunction, setting, _logger);
                    break;
                case MotorTypes.Simulator:
                    motor = new MotorSimulator(setting, _logger);
                    break;
                // Any other MotorTypes value throws, so each new motor type needs its own case
                // here.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The wrapper gets the same setting and logger as the inner motor.
            return new FlashMotor(motor, setting, _logger);
        }
    }
}
