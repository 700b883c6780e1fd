/*
 * Reports whether the instrument detects a surface at this device, making one
 * GetSurfaceDetectedState call per reading. Any nonzero surface flag counts as detected.
 * ReadingChanged has empty accessors, so subscriptions are accepted but discarded and no change
 * event can reach a listener.
 */
using System;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Sensor;
using InstrumentInterface;

namespace Flash.Driver.Sensor
{
	public class TeldedexPlateTeachingSensor : TeldedexDevice, ISensorValueType<bool>
	{
		private readonly ICSWLogger _logger;
		private readonly string _sensorName;
		public event EventHandler<bool> ReadingChanged
		{
			add { }
			remove { }
		}

		public TeldedexPlateTeachingSensor(InstrumentFunction instrumentFunction,
			SensorSetting setting,
			ICSWLogger logger) : base(instrumentFunction, setting, new SensorDiagnosticInfo(), logger,
			false)
		{
			_logger = logger;
			_sensorName = setting.Name;
		}

		public override string ToString()
		{
			return _sensorName;
		}

		public bool GetCurrentReading()
		{
			_logger.LogInfo(this + ", GetCurrentReading REQ");
			var reading = GetSurfaceDetectedState(DeviceID);
			_logger.LogInfo($"{this}, GetCurrentReading RES value={reading}");

			return reading;
		}

		public double GetCurrentReadingValue()
		{
			return 0;
		}

		public SensorDiagnosticInfo GetDiagnosticInfo()
		{
			// Diagnostics return an empty info object and take no reading.
			return new SensorDiagnosticInfo();
		}

		private bool GetSurfaceDetectedState(eDevice device)
		{
			var surfaceDetectedStateData = new SurfaceDetectedStateData(device);

			_logger.LogDebug(
				$"TeldedexInstrument, GetSurfaceDetectedState REQ dev={surfaceDetectedStateData.deviceID}");
			// The call fills the struct by reference, and the surface flag is read from it
			// afterwards.
			InstrumentFunctionCall(
				() => InstrumentFunc.GetSurfaceDetectedState(ref surfaceDetectedStateData),
				"GetSurfaceDetectedState");

			_logger.LogDebug(
				$"TeldedexInstrument, GetSurfaceDetectedState RES dev={surfaceDetectedStateData.deviceID} rtnCode={surfaceDetectedStateData.ResultCode} detected={surfaceDetectedStateData.surfaceDetected}");

			return surfaceDetectedStateData.surfaceDetected != 0;
		}
	}
}
