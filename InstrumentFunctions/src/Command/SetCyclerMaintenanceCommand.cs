/*
 * Sends a cycler maintenance request that holds a process ID in byte 3, and stores the reply's
 * one-byte result code from byte 3 as a maintenance result.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class SetCyclerMaintenanceCommand : AbstractCommand<CyclerMaintenanceData>
    {
        public SetCyclerMaintenanceCommand(CyclerMaintenanceData data) :
            base(Opcode.SetCyclerMaintenance, MessageLength.RestartDeviceRequest, MessageLength.RestartDeviceRequest, data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (CyclerMaintenanceData.eCyclerMaintenanceResult)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // The cast to byte keeps only the low eight bits of a wider value; for example, 257
            // would be sent as 1.
            request[3] = (byte)data.processID;
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Process ID = {2}", "IF_Lib", data.deviceID, data.processID));
        }
    }
}
