/*
 * Reports whether a plate is present at this device, both on request and through change events.
 * GetCurrentReading asks for the presence status and sends any code other than NOERROR to the
 * common device error path. The constructor subscribes to the instrument's plate status event.
 * That event is filtered to this device and raised as ReadingChanged only when the state differs
 * from the previous event.
 */
using System;
using Flash.Configuration.SensorSettings;
using Flash.Driver.Sensor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Sensor;
using InstrumentInterface;

namespace Flash.Driver.Sensor;

public partial class TeldedexPlateModuleSensor : TeldedexDevice, ISensorValueType<bool>
{
	private readonly ICSWLogger _logger;
	private readonly object _syncLock = new();
	private readonly string _sensorName;
	/// <summary>
	/// This starts false, so a first event with no plate raises nothing, while a first event with a
	/// plate raises true.
	/// </summary>
	private bool _lastEventDetectionState;
	public event EventHandler<bool> ReadingChanged;

	public TeldedexPlateModuleSensor(InstrumentFunction instrumentFunction, SensorSetting setting, ICSWLogger logger) :
		base(instrumentFunction, setting, new SensorDiagnosticInfo(), logger, false)
	{
		_logger = logger;
		_sensorName = setting.Name;

		instrumentFunction.OnPlateStatusChanged += OnInstrumentFunctionPlateDetected;
	}

	public override string ToString()
	{
		return _sensorName;
	}

	public bool GetCurrentReading()
	{
		_logger.LogInfo(this + ", GetCurrentReading REQ");
		var resultCode = GetPresenceStatus(out var detection);
		if (resultCode != eResultCode.
			    NOERROR)
		{
			ThrowCommonDeviceError(resultCode, "Unable to get plate module sensor reading");
		}

		var reading = IsPlateDetected(detection);
		_logger.LogInfo($"{this}, GetCurrentReading RES value={reading}");
		return reading;
	}

	public double GetCurrentReadingValue()
	{
		return 0;
	}

	public SensorDiagnosticInfo GetDiagnosticInfo()
	{
		return new SensorDiagnosticInfo { Identifier = _sensorName, PlateDetected = GetCurrentReading() };
	}

	private static bool IsPlateDetected(eDetectionStatus detectionStatus)
	{
		// Every other status, including error statuses, counts as not detected.
		return eDetectionStatus.
			NoErrorPlatePresent == detectionStatus;
	}

	private void OnInstrumentFunctionPlateDetected(PlateData data)
	{
		// Events carrying another device ID are ignored and leave the stored state untouched.
		if (data.deviceID != DeviceID)
		{
			return;
		}

		_logger.LogDebug(
			$"TeldedexInstrument, OnPlateStatusChanged EVT dev={data.deviceID} state={data.plateDetectionStatus}");

		var currentDetectionState = IsPlateDetected(data.plateDetectionStatus);
		_logger.LogInfo(
			$"{this}, OnPlateStatusChanged EVT state=" +
			(currentDetectionState ? "present" : "not present"));

		// The lock makes the compare, raise and update a single step, so two concurrent events
		// cannot both act on the old state.
		lock (_syncLock)
		{
			// Only inform if the state has actually changed.
			if (currentDetectionState != _lastEventDetectionState)
			{
				ReadingChanged?.Invoke(this, currentDetectionState);
			}

			_lastEventDetectionState = currentDetectionState;
		}
	}
}
