/*
 * Creates a boolean-valued sensor from a SensorSetting by switching on its type. The four Teldedex
 * kinds receive the shared instrument function from the dependencies provider, and the simulator
 * gets only the setting and logger. An unrecognised type throws ArgumentOutOfRangeException.
 */
using System;
using Flash.Common.Configuration.Device;
using Flash.Configuration.SensorSettings;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Sensor;

namespace Flash.Driver.Sensor;

public class SensorFactory
{
	private readonly ITeldedexDependenciesProvider _dependenciesProvider;
	private readonly ICSWLogger _logger;

	public SensorFactory(ITeldedexDependenciesProvider dependenciesProvider, ICSWLogger logger)
	{
		_dependenciesProvider = dependenciesProvider;
		_logger = logger;
	}

	public ISensorValueType<bool> Create(SensorSetting setting)
	{
		// The instrument function is fetched on every Create call, including the simulator case,
		// which does not use it.
		var instrumentFunction = _dependenciesProvider.InstrumentFunction;

		ISensorValueType<bool> createdSensor = setting.Type switch
		{
			SensorTypes.TeldedexPlateModule => new TeldedexPlateModuleSensor(instrumentFunction, setting, _logger),
			SensorTypes.TeldedexPlateTeaching => new TeldedexPlateTeachingSensor(instrumentFunction, setting,
				_logger),
			SensorTypes.TrueFalseSimulator => new TrueFalseSensorSimulator(setting, _logger),
			SensorTypes.TeldedexPlateDrawer => new TeldedexPlateDrawerSensor(instrumentFunction, setting, _logger),
			SensorTypes.TeldedexPlateSealing => new TeldedexPlateSealingSensor(instrumentFunction, setting, _logger),
			_ => throw new ArgumentOutOfRangeException()
		};

		return createdSensor;
	}
}
