/*
 * Decodes the motor configuration reply into GetMotorConfigurationData. ParseResponse slices fixed
 * offsets from bData: signed 16-bit step limits, the home offset and the velocity thresholds, two
 * 4-byte current values, a flags byte, a microstep count and a signed stallguard byte. The 16-bit
 * fields are stored most significant byte first and are reversed on little-endian hosts before
 * BitConverter reads them. The current bytes are not reversed and go to Helper.FloatConversion as
 * received.
 */
using System;
using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetMotorConfigurationCommand : AbstractCommand<GetMotorConfigurationData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetMotorConfigurationCommand(GetMotorConfigurationData data) 
            : base(Opcode.GetMotorConfiguration, MessageLength.GetVersionRequest, MessageLength.GetMotorConfigurationResponse, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Each field is copied into its own small array so it can be reversed in place without
            // disturbing bData.
            byte[] lowerMotorLimit = new byte[]
            { 
                bData[4], 
                bData[5] 
            };

            byte[] upperMotorLimit = new byte[]
            {
                bData[6], 
                bData[7]
            };

            byte[] travelCurrent = new byte[]
            {
                bData[8], 
                bData[9], 
                bData[10], 
                bData[11]
            };

            // Bytes 12 to 15 end the current values; bytes 16 and 17 are single-byte fields read
            // directly further down, which is why homeOffset starts at 18.
            byte[] holdCurrent = new byte[]
            { 
                bData[12], 
                bData[13], 
                bData[14], 
                bData[15]
            };

            byte[] homeOffset = new byte[]
            { 
                bData[18], 
                bData[19]
            };

            byte[] lowerVelocityThrs = new byte[]
            { 
                bData[20], 
                bData[21]
            };

            byte[] upperVelocityThrs = new byte[]
            { 
                bData[22], 
                bData[23]
            };

            // A one-element sbyte array lets Buffer.BlockCopy carry byte 24 across as a signed
            // value, so 0xFF is read as -1.
            sbyte[] sgThrs = new sbyte[1];

            // The reversal must run before the ToInt16 calls; for example, the wire bytes 0xFF
            // 0x38 reversed give -200 as the lower limit.
            if ( BitConverter.IsLittleEndian )
            {
                Array.Reverse(lowerMotorLimit);

                Array.Reverse(upperMotorLimit);

                Array.Reverse(homeOffset);

                Array.Reverse(lowerVelocityThrs);

                Array.Reverse(upperVelocityThrs);
            }

            data.ResultCode = (GetMotorConfigurationData.eMotorConfigResultCode)bData[3];

            data.lowerMotLimit_stp = BitConverter.ToInt16(lowerMotorLimit, 0);

            data.upperMotLimit_stp = BitConverter.ToInt16(upperMotorLimit, 0);

            // travelCurrent and holdCurrent were not reversed above, so their bytes reach
            // Helper.FloatConversion in wire order.
            data.travelCurrent_A = Helper.FloatConversion( travelCurrent );

            data.holdCurrent_A = Helper.FloatConversion( holdCurrent );

            // Byte 16 is cast to the flags enum declared on SetMotorConfigurationData, so one enum
            // serves both the get and the set command.
            data.motorFlags = (SetMotorConfigurationData.eMotorFlags)bData[16];

            data.microStepPerStep = bData[17];

            data.homeOffset_stp = BitConverter.ToInt16(homeOffset, 0);

            data.lowerVelocityThrs_stpsec = BitConverter.ToInt16(lowerVelocityThrs, 0);

            data.upperVelocityThrs_stpsec = BitConverter.ToInt16(upperVelocityThrs, 0);

            Buffer.BlockCopy(bData, 24, sgThrs, 0, 1);

            data.sgThrs = sgThrs[0];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Lower Motor Limit Steps = {2}", "IF_Lib", data.deviceID.ToString(), data.lowerMotLimit_stp.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Upper Motor Limit Steps = {2}", "IF_Lib", data.deviceID.ToString(), data.upperMotLimit_stp.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Travel Current [A] = {2}", "IF_Lib", data.deviceID.ToString(), data.travelCurrent_A.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Hold Current [A] = {2}", "IF_Lib", data.deviceID.ToString(), data.holdCurrent_A.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Motor Flags = {2}", "IF_Lib", data.deviceID.ToString(), data.motorFlags.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Micro Steps per Step = {2}", "IF_Lib", data.deviceID.ToString(), data.microStepPerStep.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Home Offset = {2}", "IF_Lib", data.deviceID.ToString(), data.homeOffset_stp.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Lower Velocity Threshold = {2}", "IF_Lib", data.deviceID.ToString(), data.lowerVelocityThrs_stpsec.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Upper Velocity Threshold = {2}", "IF_Lib", data.deviceID.ToString(), data.upperVelocityThrs_stpsec.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Stallguard Threshold = {2}\n", "IF_Lib", data.deviceID.ToString(), data.sgThrs.ToString()));
            
            // ESUCCESS is returned regardless of the device's result code, which callers read from
            // data.ResultCode.
            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
