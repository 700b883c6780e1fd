/*
 * Decodes the LED information reply: result code, measured LED current, a 16-bit error code and
 * the digital power output state. Only ParseResponse is overridden, so the request is sent exactly
 * as the base class builds it.
 */
using System;
using System.Linq;

using InstrumentInterface;


namespace InstrumentFunctions.Command
{
    internal sealed class GetLEDInformationCommand : AbstractCommand<LEDInformationData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetLEDInformationCommand( LEDInformationData data) 
            : base(  Opcode.GetLED_Information, MessageLength.GetVersionRequest, MessageLength.SetCyclerTemperatureRequest, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // The error code sits at bytes 8 and 9 in big-endian order; on a little-endian host
            // the pair is reversed so that 0x00 0x03 becomes 3 before the cast to eLEDErrorCode.
            byte[] ErrorCode = new byte[2] 
            { 
                bData[8], 
                bData[9] 
            };

            if ( BitConverter.IsLittleEndian )
            {
                Array.Reverse(ErrorCode);
            }

            data.ResultCode = (eResultCode)bData[3];

            data.ErrorCode = (eLEDErrorCode)BitConverter.ToUInt16(ErrorCode, 0);

            // The current at bytes 4 to 7 is passed to Helper.FloatConversion in received order,
            // because the reversal above covers only the error code.
            data.ActualLEDCurrentValue = Helper.FloatConversion(new byte[] 
            { 
                bData[4], 
                bData[5], 
                bData[6], 
                bData[7] 
            });

            // A single byte is cast straight to the enum; a value with no matching member keeps
            // its number and is logged as that number.
            data.DigitalPowerOutputStatus = (eDigitalPowerOutputStatus)bData[10];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Actual LED Current Value = {2}", "IF_Lib", data.deviceID.ToString(), data.ActualLEDCurrentValue.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Digital Power Output state = {2}", "IF_Lib", data.deviceID.ToString(), data.DigitalPowerOutputStatus.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Error Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ErrorCode.ToString()));

            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
