/*
 * Decides from an RGB colour sensor whether the plate differs from the configured unsealed colour.
 * A reading averages the configured number of RGB and clear-channel samples. If the average falls
 * outside the configured boundary, it is rejected as a damaged or dirty sensor. Otherwise the
 * reading is true when the colour lies at least the tolerance away from the unsealed plate colour.
 * Read failures become exceptions built with GetRgbSensorValueErrorMessage, and diagnostics run
 * the same reading and also return the averaged colour.
 */
using System;
using Flash.Configuration.SensorSettings;
using Flash.Driver.Sensor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Sensor;
using InstrumentInterface;
using static InstrumentInterface.RGBSensorData;

namespace Flash.Driver.Sensor;

public class TeldedexPlateSealingSensor : TeldedexDevice, ISensorValueType<bool>
{
	private readonly ICSWLogger _logger;
	private readonly int _sensorId;
	private readonly PlateSealingDetectionSetting _detectionSetting;
	private readonly string _sensorName;

	public event EventHandler<bool> ReadingChanged;

	public TeldedexPlateSealingSensor(InstrumentFunction instrumentFunction,
		SensorSetting setting,
		ICSWLogger logger) : base(instrumentFunction, setting, new SensorDiagnosticInfo(), logger,
		false)
	{
		_logger = logger;
		_sensorName = setting.Name;
		// The setting must be a TeldedexPlateSealingSensorSetting, otherwise this cast throws
		// InvalidCastException.
		_detectionSetting = ((TeldedexPlateSealingSensorSetting)setting).DetectionSetting;
		_sensorId = ((TeldedexPlateSealingSensorSetting)setting).SensorID;
	}

	public override string ToString()
	{
		return _sensorName;
	}

	public bool GetCurrentReading()
	{
		return GetCurrentReading(out _);
	}

	public double GetCurrentReadingValue()
	{
		return 0;
	}

	public SensorDiagnosticInfo GetDiagnosticInfo()
	{
		var diagnosticInfo = new SensorDiagnosticInfo { Identifier = _sensorName };
		// The flag and the averaged colour come from the same set of reads, so the diagnostic
		// values describe one measurement.
		diagnosticInfo.PlateDetected = GetCurrentReading(out var rgbData);
		diagnosticInfo.PlateRgb = rgbData;
		return diagnosticInfo;
	}

	private bool GetCurrentReading(out RgbLevel rgbLevel)
	{
		int numberOfRead = _detectionSetting.NumberOfRead;
		RgbLevel unsealedPlateColor = _detectionSetting.UnsealedPlateColor;
		double tolerance = _detectionSetting.ColorTolerance;

		_logger.LogInfo(
			$"{this}, GetCurrentReading REQ numberOfRead={numberOfRead} unsealed_color={unsealedPlateColor} tolerance={tolerance}");

		bool reading = GetCurrentReading(numberOfRead, unsealedPlateColor, tolerance, out rgbLevel);

		_logger.LogInfo($"{this}, GetCurrentReading RES value={reading}, rgb: {rgbLevel}");

		return reading;
	}

	private bool GetCurrentReading(int numberOfRead, RgbLevel unsealedPlateColor, double tolerance,
		out RgbLevel rgb)
	{
		// Clamped to at least one so that both averages below never divide by zero.
		numberOfRead = Math.Max(1, numberOfRead);

		var rgbAccummulator = RgbLevel.Zero();
		double clearAccumulator = 0;

		for (int i = 0; i < numberOfRead; i++)
		{
			rgbAccummulator += Read(out var clear);
			clearAccumulator += clear;
		}

		// With NumberOfRead 3, the summed colour and the summed clear value are each divided by
		// three.
		rgb = rgbAccummulator / numberOfRead;
		double averageClear = clearAccumulator / numberOfRead;

		_logger.LogInfo(
			$"{this}, GetCurrentReading average-8bit red={rgb.Red} green={rgb.Green} blue={rgb.Blue} clear={averageClear}");

		// The boundary check runs before the colour comparison, so an out-of-range average throws
		// instead of returning a detection result.
		if (!IsInBoundary(rgb, averageClear, _detectionSetting.Boundary))
		{
			throw new SensorException(_sensorName, SensorError.INCORRECT_READING,
				$"Sensor may be damaged or blocked by dirt");
		}

		// Example: with tolerance 20, an average 15 units from the unsealed colour returns false
		// and one 25 units away returns true; a distance equal to the tolerance returns true.
		double distance = RgbLevel.EuclideanDistance(rgb, unsealedPlateColor);

		return distance >= tolerance;
	}

	private bool IsInBoundary(RgbLevel reading, double clearChannel, SealDetectionBoundary boundary)
	{
		// The RGB limits are built as grey levels from a single lower and upper value and compared
		// using RgbLevel's ordering operators. The clear channel is checked separately and is
		// inclusive at both ends.
		var minRgb = RgbLevel.Grey(boundary.RgbChannel.Lower);
		var maxRgb = RgbLevel.Grey(boundary.RgbChannel.Upper);
		return reading >= minRgb && reading <= maxRgb && clearChannel >= boundary.ClearChannel.Lower &&
		       clearChannel <= boundary.ClearChannel.Upper;
	}

	private RgbLevel Read(out double clearValue)
	{
		var resultCode = Read(out var rgb, out clearValue);
		if (resultCode != eRGBSensorResultCode.OK)
		{
			// A new helper bound to this device is created for each failure, and the exception it
			// builds is thrown.
			var teldedexExceptionHelper = new TeldedexExceptionHelper<eRGBSensorResultCode>(this);
			throw teldedexExceptionHelper.CreateException(resultCode, new GetRgbSensorValueErrorMessage());
		}

		return rgb;
	}

	private eRGBSensorResultCode Read(out RgbLevel rgbReading, out double clearValue)
	{
		RGBSensorData data = new(DeviceID) { SensorID = (byte)_sensorId };

		_logger.LogDebug(
			$"TeldedexInstrument, GetRGBSensorValue REQ dev={data.deviceID} sensorId={data.SensorID}");
		InstrumentFunctionCall(() => InstrumentFunc.GetRGBSensorValue(ref data), nameof(Read));

		_logger.LogDebug(
			$"TeldedexInstrument, GetRGBSensorValue RES dev={data.deviceID} rtnCode={data.ResultCode} sensorId={data.SensorID} red={data.RedValue} green={data.GreenValue} blue={data.BlueValue} clear={data.ClearValue}");

		// The clear value is stored in the RgbLevel and also returned separately so the caller can
		// average it on its own.
		rgbReading = new RgbLevel(data.RedValue, data.GreenValue, data.BlueValue, data.ClearValue);
		clearValue = data.ClearValue;

		return data.ResultCode;
	}
}
