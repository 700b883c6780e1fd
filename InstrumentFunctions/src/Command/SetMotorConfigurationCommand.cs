/*
 * Packs a full motor configuration into request bytes 3 to 23 and stores the one-byte result from
 * reply byte 3. Sixteen-bit fields take two bytes and 32-bit fields take four, each copied from
 * BitConverter.GetBytes in reverse so that the most significant byte comes first on a
 * little-endian host. The flags, the microsteps and the threshold take one byte each. The order of
 * the blocks in FillRequest fixes the wire layout, so moving a block shifts every later offset.
 */
using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class SetMotorConfigurationCommand : AbstractCommand<SetMotorConfigurationData>
    {
        public SetMotorConfigurationCommand(SetMotorConfigurationData data) :
            base(Opcode.SetMotorConfiguration, MessageLength.SetMotorConfigurationRequest, MessageLength.RestartDeviceRequest, data)
        {

        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (SetMotorConfigurationData.eMotorConfigResultCode)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));

            return eRETURN_VALUES.ESUCCESS;
        }

        /// <summary>
        /// One scratch array is reused: each GetBytes call replaces it, so each block must read
        /// bData only after its own GetBytes call.
        /// </summary>
        protected override void FillRequest(byte[] request)
        {
            byte[] bData;

            // Only indices 1 and 0 are read, so the limit is sent as two bytes; for example, 300
            // (0x012C) puts 0x01 at byte 3 and 0x2C at byte 4.
            bData = BitConverter.GetBytes(data.lowerMotLimit_stp);
            request[3] = bData[1];  // wLowerMotLim0x
            request[4] = bData[0];  // wLowerMotLim0x

            bData = BitConverter.GetBytes(data.upperMotLimit_stp);
            request[5] = bData[1];  // wUpperMotLim0x
            request[6] = bData[0];  // wUpperMotLim0x

            bData = BitConverter.GetBytes(data.travelCurrent_A);
            request[7] = bData[3];  // fTravelCurrent0x
            request[8] = bData[2];  // fTravelCurrent0x
            request[9] = bData[1];  // fTravelCurrent0x
            request[10] = bData[0];  // fTravelCurrent0x

            bData = BitConverter.GetBytes(data.holdCurrent_A);
            request[11] = bData[3];  // fHoldCurrent0x
            request[12] = bData[2];  // fHoldCurrent0x
            request[13] = bData[1];  // fHoldCurrent0x
            request[14] = bData[0];  // fHoldCurrent0x

            // The cast to byte keeps only the low eight bits of motorFlags.
            request[15] = (byte)data.motorFlags;            // bOMFlag
            request[16] = data.microStepPerStep;            // bMicroStepPerStep

            bData = BitConverter.GetBytes(data.homeOffset_stp);
            request[17] = bData[1]; // wHomeOffset0x
            request[18] = bData[0]; // wHomeOffset0x

            bData = BitConverter.GetBytes(data.lowerVelocityThrs_stpsec);
            request[19] = bData[1]; // wLowVelThrs0x
            request[20] = bData[0]; // wLowVelThrs0x

            bData = BitConverter.GetBytes(data.upperVelocityThrs_stpsec);
            request[21] = bData[1]; // wUpVelThrs0x
            request[22] = bData[0]; // wUpVelThrs0x

            // sgThrs is narrowed to a 16-bit value, and only its first byte, the low byte on a
            // little-endian host, is sent; for example, -5 gives 0xFB.
            bData = BitConverter.GetBytes((short)data.sgThrs);
            request[23] = bData[0]; // bSG

            // The log lines encode each field again and read back two bytes as a signed 16-bit
            // number or four bytes as a float. A 16-bit unsigned value above 32767 would therefore
            // appear negative.
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Lower Motor Limit Steps = {2}", "IF_Lib", data.deviceID, BitConverter.ToInt16(BitConverter.GetBytes(data.lowerMotLimit_stp), 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Upper Motor Limit Steps = {2}", "IF_Lib", data.deviceID, BitConverter.ToInt16(BitConverter.GetBytes(data.upperMotLimit_stp), 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Travel Current[A] = {2:N}", "IF_Lib", data.deviceID, BitConverter.ToSingle(BitConverter.GetBytes(data.travelCurrent_A), 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Hold Current[A] = {2:N}", "IF_Lib", data.deviceID, BitConverter.ToSingle(BitConverter.GetBytes(data.holdCurrent_A), 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Motor Flags = {2}", "IF_Lib", data.deviceID, data.motorFlags));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Micro Steps per Step = {2}", "IF_Lib", data.deviceID, data.microStepPerStep));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Home Offest Steps = {2}", "IF_Lib", data.deviceID, BitConverter.ToInt16(BitConverter.GetBytes(data.homeOffset_stp), 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] lower velocity SG = {2}", "IF_Lib", data.deviceID, BitConverter.ToInt16(BitConverter.GetBytes(data.lowerVelocityThrs_stpsec), 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] upper velocity SG = {2}", "IF_Lib", data.deviceID, BitConverter.ToInt16(BitConverter.GetBytes(data.upperVelocityThrs_stpsec), 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] SG Threshold = {2}", "IF_Lib", data.deviceID, data.sgThrs));
        }
    }
}
