using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetMotorPositionCommand : AbstractCommand<GetMotorPositionData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetMotorPositionCommand(GetMotorPositionData data) 
            : base(Opcode.GetMotorPosition, MessageLength.RestartDeviceRequest, MessageLength.SetEncoderConfigurationRequest, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            byte[] ActPos_stp = new byte[] 
            { 
                bData[4], 
                bData[5], 
                bData[6], 
                bData[7] 
            };

            data.ResultCode = (GetMotorPositionData.eGetMotorPositionResultCode)bData[3];

            data.ActPos_stp = Helper.FloatConversion( ActPos_stp );

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Actual Position = {2:N}", "IF_Lib", data.deviceID.ToString(), data.ActPos_stp));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            request[3] = (byte)data.MeasurementMethod;

            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Measurement Method = {2}", "IF_Lib", data.deviceID.ToString(), data.MeasurementMethod.ToString()));
        }
    }
}
