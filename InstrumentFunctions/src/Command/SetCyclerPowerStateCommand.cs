/*
 * Sends the desired cycler power state as one byte at position 3 and stores the reply's result
 * code from byte 3.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class SetCyclerPowerStateCommand : AbstractCommand<CyclerPowerStateData>
    {
        public SetCyclerPowerStateCommand(CyclerPowerStateData data) :
            base(Opcode.SetCyclerPowerState, MessageLength.RestartDeviceRequest, MessageLength.RestartDeviceRequest, data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.result = (eResultCode)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID, data.result));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // The power state is sent as its numeric value cut to one byte, while the log line
            // prints the field without conversion.
            request[3] = (byte)data.powerState;
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Power state = {2}", "IF_Lib", data.deviceID, data.powerState));
        }
    }
}
