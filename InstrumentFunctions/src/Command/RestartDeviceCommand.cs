/*
 * Sends a restart request with a single options byte at position 3 and stores the one-byte result
 * code from reply byte 3.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class RestartDeviceCommand : AbstractCommand<RestartDeviceData>
    {
        public RestartDeviceCommand(RestartDeviceData data) :
            base(Opcode.RestartDevice, MessageLength.RestartDeviceRequest, MessageLength.RestartDeviceRequest, data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.result = (eResultCode)bData[3];

            // The X format prints the result's underlying numeric value in hexadecimal rather than
            // the name of the enum member.
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result Code = {2:X}\n", "IF_Lib", data.deviceID, data.result));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            request[3] = data.options;

            m_logger.LogInfo(string.Format("{0} [{1}] [-->] optionsBit = {2}", "IF_Lib", data.deviceID, data.options));
        }
    }
}
