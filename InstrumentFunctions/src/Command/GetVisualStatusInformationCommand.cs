/*
 * Asks the device for the colour intensities of one group. FillRequest puts the GroupID at byte 3.
 * ParseResponse reads a one-byte result code from reply byte 3 and red, green and blue intensity
 * bytes from positions 4 to 6, and stores all of them on the shared data object.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetVisualStatusInformationCommand : AbstractCommand<GetVisualStatusInformationData>
    {
        public GetVisualStatusInformationCommand(GetVisualStatusInformationData data) :
            base(Opcode.GetVisualStatusInformation, MessageLength.RestartDeviceRequest, MessageLength.SetLEDCurrentRequest, data)
        {
        }

        /// <summary>
        /// The values are copied without range checks: each intensity is one raw byte from 0 to
        /// 255, and a result byte with no matching enum member is kept as a plain number.
        /// </summary>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (GetVisualStatusInformationData.VisualStatusInformationResult)bData[3];
            data.intensityValueRed = bData[4];
            data.intensityValueGreen = bData[5];
            data.intensityValueBlue = bData[6];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Intensity value Red: {2}, Green: {3}, Blue: {4}", "IF_Lib", data.deviceID, data.intensityValueRed, data.intensityValueGreen, data.intensityValueBlue));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            request[3] = data.GroupID;

            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Group ID = {2}", "IF_Lib", data.deviceID, data.GroupID));
        }
    }
}
