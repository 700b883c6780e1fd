/*
 * Sets the red, green and blue intensities of one visual status group: the group ID and the three
 * intensity bytes fill request positions 3 to 6. Reply byte 3 is stored using the result enum of
 * GetVisualStatusInformationData, so both visual status commands share one result type.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class SetVisualStatusInformationCommand : AbstractCommand<SetVisualStatusInformationData>
    {
        public SetVisualStatusInformationCommand (SetVisualStatusInformationData data) :
            base(Opcode.SetVisualStatusInformation, MessageLength.SetLEDCurrentRequest, MessageLength.RestartDeviceRequest, data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (GetVisualStatusInformationData.VisualStatusInformationResult)bData[3];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            request[3] = data.GroupID;

            request[4] = data.intensityValueRed;

            request[5] = data.intensityValueGreen;

            request[6] = data.intensityValueBlue;

            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Group ID = {2}", "IF_Lib", data.deviceID, data.GroupID));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Intensity value Red: {2}, Green: {3}, Blue: {4}", "IF_Lib", data.deviceID, data.intensityValueRed, data.intensityValueGreen, data.intensityValueBlue));
        }
    }
}
