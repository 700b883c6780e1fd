/*
 * Reads one driver register. The request carries the one-byte register address at byte 3. The
 * reply carries a result code at byte 3 and a 32-bit register value at bytes 4 to 7, most
 * significant byte first, which ParseResponse turns into a host-order UInt32.
 */
using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class ReadDriverRegisterCommand : AbstractCommand<DriverRegisterData>
    {
        public ReadDriverRegisterCommand(DriverRegisterData data) :
            base(Opcode.ReadDriverRegister, MessageLength.RestartDeviceRequest, MessageLength.SetEncoderConfigurationRequest, data)
        {

        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            byte[] value = { bData[4], bData[5], bData[6], bData[7] };

            // The bytes are reversed only on little-endian hosts; for example, reply bytes 00 00
            // 01 02 become 02 01 00 00, and ToUInt32 then yields 258.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(value);
            }

            data.ResultCode = (eResultCode)bData[3];
            data.registerValue = BitConverter.ToUInt32(value, 0);
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result Code = {2}", "IF_Lib", data.deviceID, data.ResultCode));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Register Value = {2}\n", "IF_Lib", data.deviceID, data.registerValue));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            request[3] = data.registerAddress;
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Register Address = {2}", "IF_Lib", data.deviceID, data.registerAddress));
        }
    }
}
