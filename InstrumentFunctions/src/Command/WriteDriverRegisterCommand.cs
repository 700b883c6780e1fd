/*
 * Builds the write-driver-register request, a one-byte register address followed by a four-byte
 * value, and decodes the reply's result code. ParseResponse returns ESUCCESS whatever code the
 * device sends. The base gets request length 8 and response length 4 from MessageLength.
 */
using InstrumentInterface;
using System;

namespace InstrumentFunctions.Command {
    internal sealed class WriteDriverRegisterCommand : AbstractCommand<DriverRegisterData> {
        //*******************************************************************
        public WriteDriverRegisterCommand(DriverRegisterData data)
            : base(Opcode.WriteDriverRegister,
            MessageLength.SetEncoderConfigurationRequest,
            MessageLength.RestartDeviceRequest, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            data.ResultCode = (eResultCode)bData[ResponseOffset.Result];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", m_ControllerLibName, data.deviceID, data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
        protected override void FillRequest(byte[] request) {
            request[RequestOffset.Start] = data.registerAddress;
            byte[] ba_registerValue = BitConverter.GetBytes(data.registerValue);
            // Indexes 3 down to 0 reverse GetBytes' host order, so on a little-endian host the
            // value 1 goes out as 00 00 00 01 at Start+1 to 4.
            request[RequestOffset.Start + 1] = ba_registerValue[3];
            request[RequestOffset.Start + 2] = ba_registerValue[2];
            request[RequestOffset.Start + 3] = ba_registerValue[1];
            request[RequestOffset.Start + 4] = ba_registerValue[0];
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Register Address = {2}", m_ControllerLibName, data.deviceID, data.registerAddress));
            // BitConverter.ToString logs the bytes in host order as hyphenated hex. For value 1 on
            // a little-endian host that is 01-00-00-00, the reverse of what is sent.
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Register Value = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToString(ba_registerValue)));
        }
        //*******************************************************************
    }
}
