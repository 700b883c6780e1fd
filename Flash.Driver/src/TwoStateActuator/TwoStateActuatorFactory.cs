/*
 * Builds a FlashTwoStateActuator from a setting, a motor and a unit mapper. It picks the hardware
 * actuator class from the setting's TsMotorType, then wraps that actuator with the same setting,
 * the mapper and the factory's shared logger.
 */
using Flash.Driver.Motor;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.PositionMapper;
using Talbetra.Flash.Driver.TwoStateActuator;
namespace Flash.Driver.TwoStateActuator;

public class TwoStateActuatorFactory
{
    private readonly ITeldedexDependenciesProvider _dependenciesProvider;
    private readonly ICSWLogger _logger;
    private readonly ICacheService _cacheService;

    public TwoStateActuatorFactory(ITeldedexDependenciesProvider dependenciesProvider, ICacheService cacheService,
        ICSWLogger logger)
    {
        _dependenciesProvider = dependenciesProvider;
        _cacheService = cacheService;
        _logger = logger;
    }

    public FlashTwoStateActuator Create(TsActuatorSetting setting, IMotor motor, IMotorUnitMapper mapper)
    {
        var tsType = setting.TsMotorType;
        ITwoStateActuator<bool> twoStateActuator;
        switch (tsType)
        {
            case TwoStateTypes.Teldedex:
                // The Teldedex branch casts the motor to TeldedexMotor, so any other IMotor passed
                // with this type throws InvalidCastException.
                twoStateActuator = new TeldedexTwoStateActuator(setting, _dependenciesProvider.InstrumentFunction,
                    (TeldedexMotor)motor, _cacheService, _logger);
                break;
            case TwoStateTypes.Simulator:
                twoStateActuator = new TwoStateActuatorSimulator(setting, motor, _logger);
                break;
            // Any type value other than Teldedex or Simulator is rejected here and no wrapper is
            // created.
            default:
                throw new ArgumentOutOfRangeException();
        }

        return new FlashTwoStateActuator(twoStateActuator, setting, mapper, _logger);
    }
}
