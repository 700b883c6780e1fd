/*
 * Measures distance through the instrument interface and returns an averaged value.
 * GetCurrentReadingValue takes the configured number of reads and returns their mean. Each read is
 * one instrument call whose result code is checked, and any code other than OK is routed to an
 * error path that throws.
 */
using System;
using Flash.Configuration.SensorSettings;
using Flash.Driver.Sensor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Sensor;
using InstrumentInterface;
using static InstrumentInterface.DistanceMeasurementData;

namespace Flash.Driver.Sensor;

public class TeldedexPlateDrawerSensor : TeldedexDevice, ISensorValueType<bool>
{
	private readonly ICSWLogger _logger;
	private readonly int _sensorId;
	private readonly PlateDrawerDetectionSetting _detectionSetting;
	private readonly string _sensorName;
	public event EventHandler<bool> ReadingChanged;

	public TeldedexPlateDrawerSensor(InstrumentFunction instrumentFunction,
		SensorSetting setting,
		ICSWLogger logger) : base(instrumentFunction, setting, new SensorDiagnosticInfo(), logger,
		false)
	{
		_logger = logger;
		_sensorName = setting.Name;
		// The setting must be a TeldedexPlateDrawerSensorSetting; any other SensorSetting subtype
		// makes this cast throw InvalidCastException during construction.
		_detectionSetting = ((TeldedexPlateDrawerSensorSetting)setting).DetectionSetting;
		_sensorId = ((TeldedexPlateDrawerSensorSetting)setting).SensorID;
	}

	public override string ToString()
	{
		return _sensorName;
	}

	public bool GetCurrentReading()
	{
		return false;
	}

	public double GetCurrentReadingValue()
	{
		_logger.LogInfo(
			$"{this}, GetCurrentReading REQ numberOfRead={_detectionSetting.NumberOfRead}");

		var dist = PerformReading(_detectionSetting.NumberOfRead);

		_logger.LogInfo($"{this}, GetCurrentReading RES value={dist}");

		return dist;
	}

	public SensorDiagnosticInfo GetDiagnosticInfo()
	{
		return new SensorDiagnosticInfo { Identifier = _sensorName, PlateDetected = GetCurrentReading() };
	}

	private double PerformReading(int numberOfReadings)
	{
		// Counts of zero or below are raised to one, which keeps the division below from dividing
		// by zero; NumberOfRead 0 takes a single read and returns it unchanged.
		numberOfReadings = Math.Max(1, numberOfReadings);

		double accumulatedDistance = 0;

		for (var i = 0; i < numberOfReadings; i++)
		{
			accumulatedDistance += Read();
		}

		// Example: three reads of 10.0, 12.0 and 11.0 add up to 33.0 and return 11.0. An exception
		// from any read stops the loop, so no partial average is returned.
		return accumulatedDistance / numberOfReadings;
	}

	private double Read()
	{
		// Any result other than OK goes to ThrowError before the distance is used.
		var resultCode = Read(out var dist);

		if (resultCode != eDistanceMeasurementResultCode.OK)
		{
			ThrowError(resultCode);
		}

		return dist;
	}

	private eDistanceMeasurementResultCode Read(out double distance)
	{
		// A new request is built for each read, addressed to this device and to the configured
		// sensor ID narrowed to a byte.
		DistanceMeasurementData data = new(DeviceID) { SensorID = (byte)_sensorId };

		_logger.LogDebug(
			$"TeldedexInstrument, GetDistanceMeasurementResult REQ dev={data.deviceID} id={data.SensorID}");
		// The instrument call fills data by reference, so the distance and result code are read
		// back from the same struct afterwards.
		InstrumentFunctionCall(() => InstrumentFunc.GetDistanceMeasurementResult(ref data),
			nameof(Read));

		_logger.LogDebug(
			$"TeldedexInstrument, GetDistanceMeasurementResult RES dev={data.deviceID} id={data.SensorID} rtnCode={data.ResultCode} measuredDistance={data.MeasuredDistance}");

		distance = data.MeasuredDistance;

		return data.ResultCode;
	}

	private void ThrowError(eDistanceMeasurementResultCode resultCode)
	{
		string errorMessage = null;

		switch (resultCode)
		{
			case eDistanceMeasurementResultCode.SENSOR_ID_INVALID:
				errorMessage =
					$"[{resultCode}] Unable to GetDistanceMeasurement due to invalid sensor id";
				break;

			case eDistanceMeasurementResultCode.I2C:
				errorMessage =
					$"[{resultCode}] Unable to GetDistanceMeasurement due to error on I2C";
				break;

			default:
				// Codes up to four are cast to the shared eResultCode and reported through the
				// base class's common error path. errorMessage stays null in that case, so this
				// method throws nothing of its own.
				if ((uint)resultCode <= 4)
				{
					ThrowCommonDeviceError((eResultCode)resultCode, "Unable to GetDistanceMeasurement");
				}
				else
				{
					errorMessage =
						$"[{resultCode}] Unable to GetDistanceMeasurement, no additional information is available";
				}
				break;
		}

		if (errorMessage != null)
		{
			// Both named codes and unlisted higher codes end up here as a COMMUNICATION_ERROR
			// SensorException carrying the sensor name.
			throw new SensorException(_sensorName, SensorError.COMMUNICATION_ERROR, errorMessage);
		}
	}
}
