/*
 * Builds the store-parameter request from a parameter index and value, and decodes the reply's
 * one-byte result into the command's own result enum. ParseResponse returns ESUCCESS whatever that
 * result is. FillRequest writes six payload bytes from RequestOffset.Start, and the base gets
 * request length 9 and response length 4 from MessageLength.
 */
using InstrumentInterface;
using System;

namespace InstrumentFunctions.Command {
    internal sealed class StoreParameterCommand : AbstractCommand<StoreParameterData> {
        //*******************************************************************
        public StoreParameterCommand(StoreParameterData data)
            : base(Opcode.StoreParameter,
            MessageLength.StoreParameterRequest,
            MessageLength.RestartDeviceRequest, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            data.ResultCode = (StoreParameterData.eStoreParameterResultCode)bData[ResponseOffset.Result];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", m_ControllerLibName, data.deviceID, data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
        protected override void FillRequest(byte[] request) {
            byte[] ba_parameterID = BitConverter.GetBytes(data.ParameterIndex);
            // Only GetBytes indexes 1 and 0 are sent, so the index travels as two bytes, high byte
            // first on a little-endian host. For example, index 0x0102 gives 02 01 from GetBytes
            // and 01 02 in the request.
            request[RequestOffset.Start] = ba_parameterID[1];
            request[RequestOffset.Start + 1] = ba_parameterID[0];
            byte[] ba_parameterValue = BitConverter.GetBytes(data.ParameterValue);
            // The value follows as four bytes at Start+2 to 5, reversed the same way, and its log
            // line reads them back as an unsigned 32-bit number.
            request[RequestOffset.Start + 2] = ba_parameterValue[3];
            request[RequestOffset.Start + 3] = ba_parameterValue[2];
            request[RequestOffset.Start + 4] = ba_parameterValue[1];
            request[RequestOffset.Start + 5] = ba_parameterValue[0];
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Parameter Index = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToInt16(ba_parameterID, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Parameter Value = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToUInt32(ba_parameterValue, 0)));
        }
        //*******************************************************************
    }
}
