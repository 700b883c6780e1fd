/*
 * Copies the caller's serial number bytes into the request from position 3 onward and stores the
 * one-byte result from reply byte 3.
 */
using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class SetSerialNumberCommand : AbstractCommand<SetSerialNumberData>
    {
        public SetSerialNumberCommand(SetSerialNumberData data) :
            base(Opcode.SetSerialNumber, MessageLength.SetSerialNumberRequest, MessageLength.RestartDeviceRequest, data)
        { }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (SetSerialNumberData.eSetSerialNumberResult)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // If serialNumber is null, or longer than the space after byte 3, this block throws.
            // The exception is logged and then rethrown unchanged to the caller.
            try {
                Buffer.BlockCopy(data.serialNumber, 0, request, 3, data.serialNumber.Length);
            }
            catch (Exception e) {
                m_logger.LogException(e);
                throw;
            }
            // The whole request array is decoded as ASCII, so the log also contains the bytes
            // before position 3 and any bytes after the serial number.
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Serial Number = {2}", "IF_Lib", data.deviceID, new System.Text.ASCIIEncoding().GetString(request)));
        }
    }
}
