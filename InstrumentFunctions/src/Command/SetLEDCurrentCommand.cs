/*
 * Builds the set-LED-current request from one target current value and decodes the reply's
 * one-byte result into the command's own result enum, logging both directions. ParseResponse
 * returns ESUCCESS whatever result the device reports. The base gets request length 7 and response
 * length 4 from MessageLength.
 */
using InstrumentInterface;
using System;

namespace InstrumentFunctions.Command {
    internal sealed class SetLEDCurrentCommand : AbstractCommand<LEDCurrentData> {
        //*******************************************************************
        public SetLEDCurrentCommand(LEDCurrentData data)
            : base(Opcode.SetLEDCurrent,
            MessageLength.SetLEDCurrentRequest,
            MessageLength.RestartDeviceRequest, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            data.ResultCode = (LEDCurrentData.eLedCurrentResult)bData[ResponseOffset.Result];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", m_ControllerLibName, data.deviceID, data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
        protected override void FillRequest(byte[] request) {
            byte[] ba_targetLEDCurrentValue = BitConverter.GetBytes(data.targetLEDCurrentValue);
            // Writing GetBytes index 3 first reverses host byte order, so on a little-endian host
            // the value goes out most significant byte first in the four bytes from
            // RequestOffset.Start.
            request[RequestOffset.Start] = ba_targetLEDCurrentValue[3];
            request[RequestOffset.Start + 1] = ba_targetLEDCurrentValue[2];
            request[RequestOffset.Start + 2] = ba_targetLEDCurrentValue[1];
            request[RequestOffset.Start + 3] = ba_targetLEDCurrentValue[0];
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Target LED Current Value = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToSingle(ba_targetLEDCurrentValue, 0)));
        }
        //*******************************************************************
    }
}
