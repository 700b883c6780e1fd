/*
 * Reads one device parameter by index, using the same reply layout as the register read: a result
 * code at byte 3 and a 32-bit value at bytes 4 to 7, most significant byte first. The request
 * holds the parameter index as two bytes at positions 3 and 4.
 */
using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class ReadParameterCommand : AbstractCommand<ReadParameterData>
    {
        public ReadParameterCommand(ReadParameterData data) :
            base(Opcode.ReadParameter, MessageLength.ReadParameterRequest, MessageLength.SetEncoderConfigurationRequest, data)
        { }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            byte[] value = { bData[4], bData[5], bData[6], bData[7] };

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(value);
            }

            data.ResultCode = (ReadParameterData.eReadParameterResultCode)bData[3];
            data.ParameterValue = BitConverter.ToUInt32(value, 0);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID, data.ResultCode));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Parameter Value = {2}", "IF_Lib", data.deviceID, data.ParameterValue));
            
            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // Only the first two bytes from GetBytes are sent, in swapped order; on a
            // little-endian host, index 0x0102 puts 0x01 at byte 3 and 0x02 at byte 4. The log
            // reads those two bytes as a signed 16-bit number.
            byte[] parameter = BitConverter.GetBytes(data.ParameterIndex);

            request[3] = parameter[1];
            request[4] = parameter[0];
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Parameter Index = {2}", "IF_Lib", data.deviceID, BitConverter.ToInt16(parameter, 0)));
        }
    }
}
