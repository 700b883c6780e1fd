/*
 * Switches a digital power output: the requested state goes into byte 3 as one byte, and the
 * result code from reply byte 3 is stored on the shared data object.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class SetDigitalPowerOutputCommand : AbstractCommand<DigitalPowerOutputData>
    {
        public SetDigitalPowerOutputCommand(DigitalPowerOutputData data) :
            base(Opcode.SetDigitalPowerOutput, MessageLength.RestartDeviceRequest, MessageLength.RestartDeviceRequest, data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // The cast does not reject a reply byte with no matching enum member; that byte is
            // kept as a numeric enum value.
            data.ResultCode = (DigitalPowerOutputData.eSetDigitalPowerOutputResultCode)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            request[3] = (byte)data.digitalPowerOutputState;
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Digital Power Output State = {2}", "IF_Lib", data.deviceID, data.digitalPowerOutputState));
        }
    }
}
