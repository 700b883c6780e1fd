/*
 * Decodes the motor status reply into MotorStatusData: a result code, a 16-bit status word and a
 * 32-bit error word, each cast to its enum. Only ParseResponse is overridden.
 */
using System;
using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetMotorStatusCommand : AbstractCommand<MotorStatusData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetMotorStatusCommand(MotorStatusData data) 
            : base(Opcode.GetMotorStatus, MessageLength.GetVersionRequest, MessageLength.GetMotorStatusResponse, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            byte[] motorStatus = new byte[] 
            { 
                bData[4], 
                bData[5]
            };

            byte[] motorError = new byte[] 
            { 
                bData[6], 
                bData[7], 
                bData[8], 
                bData[9]
            };

            // Both words are big-endian on the wire. After reversal on a little-endian host, the
            // error bytes 00 00 00 05 read as 5 and the status bytes 01 00 read as 256.
            if ( BitConverter.IsLittleEndian )
            {
                Array.Reverse(motorStatus);

                Array.Reverse(motorError);
            }

            data.ResultCode = (eResultCode)bData[3];

            data.motorStatus = (eMotorStatus)BitConverter.ToUInt16(motorStatus, 0);

            // A value with no named enum member survives the cast unchanged, so the log may show a
            // bare number.
            data.motorError = (eMotorError)BitConverter.ToUInt32(motorError, 0);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Motor Status: {2}", "IF_Lib", data.deviceID.ToString(), data.motorStatus.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Motor Error: {2}", "IF_Lib", data.deviceID.ToString(), data.motorError.ToString()));
            
            // Success here only means the bytes were read; the device's own outcome is in
            // data.ResultCode.
            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
