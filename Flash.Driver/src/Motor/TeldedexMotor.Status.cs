/*
 * The status queries of TeldedexMotor: motor status and error flags, and the homing clearance. Both return the
 * raw result code; the callers decide what a failure means.
 */
namespace Flash.Driver.Motor
{
    public partial class TeldedexMotor
    {
        private InstrumentInterface.eResultCode GetMotorStatus(out InstrumentInterface.eMotorStatus motorStatus, out InstrumentInterface.eMotorError motorError)
        {
            var statusData = new InstrumentInterface.MotorStatusData(DeviceID);
            _logger.LogDebug($"TeldedexInstrument, GetMotorStatus REQ dev={statusData.deviceID}");
            InstrumentFunctionCall(() => _instFunction.GetMotorStatus(ref statusData), "GetMotorStatus");
            _logger.LogDebug($"TeldedexInstrument, GetMotorStatus RES dev={statusData.deviceID} rtnCode={statusData.ResultCode} status=0x{(ushort)statusData.motorStatus:X4} err=0x{(uint)statusData.motorError:X8}");
            motorStatus = statusData.motorStatus;
            motorError = statusData.motorError;
            return statusData.ResultCode;
        }

        private InstrumentInterface.eResultCode GetHomingClearance(out InstrumentInterface.GetHomingClearanceData.eClearanceStatus clearanceStatus)
        {
            var clearanceData = new InstrumentInterface.GetHomingClearanceData(DeviceID);
            _logger.LogDebug($"TeldedexInstrument, GetHomingClearance REQ dev={clearanceData.deviceID}");
            InstrumentFunctionCall(() => _instFunction.GetHomingClearance(ref clearanceData), "GetHomingClearance");
            _logger.LogDebug($"TeldedexInstrument, GetHomingClearance RES dev={clearanceData.deviceID} rtnCode={clearanceData.ResultCode} status={clearanceData.ClearanceStatus}");
            clearanceStatus = clearanceData.ClearanceStatus;
            return clearanceData.ResultCode;
        }
    }
}
