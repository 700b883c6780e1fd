/*
 * Builds a FlashPressureMotor from a setting. The configured pressure motor type picks a
 * device-specific implementation, and the supplied motor is cast to the concrete class that
 * implementation needs. The result is then wrapped with the setting, unit mapper and logger, and
 * an unknown type throws ArgumentOutOfRangeException.
 */
using System;
using Flash.Driver.Motor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.PositionMapper;
using Talbetra.Flash.Driver.PressureMotor;

namespace Flash.Driver.PressureMotor;

public class PressureMotorFactory
{
    private readonly ICSWLogger _logger;

    public PressureMotorFactory(ICSWLogger logger)
    {
        _logger = logger;
    }

    public FlashPressureMotor Create(
        PressureMotorSetting setting,
        IMotor motor,
        IMotorUnitMapper mapper)
    {
        var pressureMotorType = setting.PressMotorType;
        // If the motor's runtime type does not match the configured type, the cast in the chosen
        // arm throws InvalidCastException.
        IPressureMotor createdPressureMotor = pressureMotorType switch
        {
            PressureMotorTypes.Teldedex => new TeldedexPressureMotor(setting, (TeldedexMotor)motor, _logger),
            PressureMotorTypes.Simulator => new PressureMotorSimulator(
                setting,
                (Talbetra.Flash.Driver.Motor.Simulation.MotorSimulator)motor),
            _ => throw new ArgumentOutOfRangeException()
        };

        return new FlashPressureMotor(createdPressureMotor, setting, mapper, _logger);
    }
}
