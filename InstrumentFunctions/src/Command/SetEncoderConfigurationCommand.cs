/*
 * Sends the encoder configuration: a 32-bit counts-per-step value at bytes 3 to 6 and a flags byte
 * at position 7. On a little-endian host the counts go most significant byte first. The result
 * code from reply byte 3 is stored on the shared data object.
 */
using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class SetEncoderConfigurationCommand : AbstractCommand<EncoderConfigurationData>
    {
        public SetEncoderConfigurationCommand(EncoderConfigurationData data) :
            base(Opcode.SetEncoderParameters, MessageLength.SetEncoderConfigurationRequest, MessageLength.RestartDeviceRequest, data)
        {

        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (EncoderConfigurationData.eEncoderConfigResultCode)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            byte[] bData = BitConverter.GetBytes(data.EncoderCountsPerStep);

            request[3] = bData[3];   // Encoder steps per step
            request[4] = bData[2];   // Encoder steps per step
            request[5] = bData[1];   // Encoder steps per step
            request[6] = bData[0];   // Encoder steps per step
            // The cast to byte keeps only the low eight bits of Encoder_flags.
            request[7] = (byte)data.Encoder_flags;

            // The log reads the unreversed GetBytes array with ToSingle, so the counts are shown
            // as a 32-bit float.
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Encoder = {2}", "IF_Lib", data.deviceID, BitConverter.ToSingle(bData, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Encoder Flag = {2}", "IF_Lib", data.deviceID, data.Encoder_flags));
        }
    }
}
