using InstrumentInterface;

namespace Flash.Driver.Sensor;

public partial class TeldedexPlateModuleSensor
{
	/// <summary>
	/// Reads the plate presence state of the module's sensor.
	/// </summary>
	private eResultCode GetPresenceStatus(out eDetectionStatus detectionStatus)
	{
		var presenceStatusData = new PresenceStatusData(DeviceID);
		_logger.LogDebug($"TeldedexInstrument, GetPresenceStatus REQ dev={presenceStatusData.deviceID}");
		InstrumentFunctionCall(() => InstrumentFunc.GetPresenceStatus(ref presenceStatusData), "GetPresenceStatus");
		_logger.LogDebug($"TeldedexInstrument, GetPresenceStatus RES dev={presenceStatusData.deviceID} rtnCode={presenceStatusData.ResultCode} status={presenceStatusData.PlateDetectionStatus}");
		detectionStatus = presenceStatusData.PlateDetectionStatus;
		return presenceStatusData.ResultCode;
	}
}
