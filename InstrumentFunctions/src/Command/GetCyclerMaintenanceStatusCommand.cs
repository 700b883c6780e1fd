/*
 * Decodes the cycler maintenance status reply. The result code and a one-byte progress value from
 * the first payload byte are stored on the shared data object and logged, and the method returns
 * ESUCCESS whatever code the device sent.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command {
    internal sealed class GetCyclerMaintenanceStatusCommand : AbstractCommand<GetCyclerMaintenanceStatusData> {
        //*******************************************************************
        public GetCyclerMaintenanceStatusCommand(GetCyclerMaintenanceStatusData data)
            : base(Opcode.GetCyclerMaintenanceStatus,
            MessageLength.GetVersionRequest,
            MessageLength.GetCyclerMaintenanceStatusResponse, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            data.ResultCode = (eResultCode)bData[ResponseOffset.Result];
            // Progress is a single raw byte, so it ranges 0–255, and it is logged with a percent
            // sign without any range check.
            data.MaintenanceProgress = bData[ResponseOffset.Data];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", m_ControllerLibName, data.deviceID, data.ResultCode));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Maintenance Progress = {2} %", m_ControllerLibName, data.deviceID, data.MaintenanceProgress));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
    }
}
