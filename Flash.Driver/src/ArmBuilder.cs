/*
 * Fills an arm's per-axis collections from a settings dictionary keyed by ArmAxes, with one Build
 * overload per arm kind. Each overload creates its factories afresh from the injected provider,
 * cache and logger, then stores one built object per key. Plain arms get motors; two-state and
 * pressure arms get a wrapper built on the motor's BaseMotor and a position mapper.
 */
using System.Collections.Generic;
using Flash.Driver;
using Flash.Driver.Motor;
using Flash.Driver.PressureArm;
using Flash.Driver.PressureMotor;
using Flash.Driver.TwoStateActuator;
using Flash.Driver.TwoStateArm;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.PositionMapper;
using Talbetra.Flash.Driver.PressureMotor;
using Talbetra.Flash.Driver.TwoStateActuator;

namespace Flash.Driver;

public class ArmBuilder
{
    private readonly ITeldedexDependenciesProvider _dependenciesProvider;
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;

    public ArmBuilder(ITeldedexDependenciesProvider dependenciesProvider, ICacheService cacheService, ICSWLogger logger)
    {
        _dependenciesProvider = dependenciesProvider;
        _cacheService = cacheService;
        _logger = logger;
    }

    /// <summary>
    /// An empty dictionary leaves arm.Motors untouched; each key's setting yields one motor stored
    /// under that same key.
    /// </summary>
    public void Build(ArmBase arm, IDictionary<ArmAxes, MotorSetting> axisSetting)
    {
        var motorFactory = new MotorFactory(_dependenciesProvider, _logger);

        foreach (var axisRef in axisSetting.Keys)
        {
            var flashMotor = motorFactory.Create(axisSetting[axisRef]);
            arm.Motors[axisRef] = flashMotor;
        }
    }

    /// <summary>
    /// Per axis, the mapper and motor come first because the actuator factory needs both the
    /// motor's BaseMotor and the mapper; only the actuator is stored on the arm.
    /// </summary>
    public void Build(TwoStateArmBase arm, IDictionary<ArmAxes, TsActuatorSetting> axisSetting)
    {
        var motorFactory = new MotorFactory(_dependenciesProvider, _logger);
        var tsActuatorFactory = new TwoStateActuatorFactory(_dependenciesProvider, _cacheService, _logger);

        foreach (var axisRef in axisSetting.Keys)
        {
            // The null-forgiving operator only silences the compiler warning; a null
            // PositionMapper still reaches the mapper constructor.
            var posMapper = new LinearMotorUnitMapper(axisSetting[axisRef].PositionMapper!, axisSetting[axisRef].Movement);
            var flashMotor = motorFactory.Create(axisSetting[axisRef]);
            var flashTwoStateActuator = tsActuatorFactory.Create(axisSetting[axisRef], flashMotor.BaseMotor, posMapper);
            arm.TwoStateActuators[axisRef] = flashTwoStateActuator;
        }
    }

    /// <summary>
    /// Same per-axis sequence as the two-state overload, but results go into arm.PressureMotors.
    /// </summary>
    public void Build(PressureArmBase arm, IDictionary<ArmAxes, PressureMotorSetting> axisSetting)
    {
        var motorFactory = new MotorFactory(_dependenciesProvider, _logger);
        var pressureMotorFactory = new PressureMotorFactory(_logger);

        foreach (var axisRef in axisSetting.Keys)
        {
            var posMapper = new LinearMotorUnitMapper(axisSetting[axisRef].PositionMapper!, axisSetting[axisRef].Movement);
            var flashMotor = motorFactory.Create(axisSetting[axisRef]);
            var flashPressureMotor = pressureMotorFactory.Create(axisSetting[axisRef], flashMotor.BaseMotor, posMapper);
            arm.PressureMotors[axisRef] = flashPressureMotor;
        }
    }
}
