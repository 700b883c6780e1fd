using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetMeasurementCommand : AbstractCommand<MeasurementData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetMeasurementCommand(MeasurementData data) 
            : base(Opcode.GetMeasurement, MessageLength.RestartDeviceRequest, MessageLength.SetEncoderConfigurationRequest, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            byte[] ActualMeasurementValue = new byte[] { bData[4], bData[5], bData[6], bData[7] };

            data.result = (eResultCode)bData[3];

            data.actualMeasurementValue = Helper.FloatConversion( ActualMeasurementValue );
            
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.result.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Actual Measurement Value = {2}\n", "IF_Lib", data.deviceID.ToString(), data.actualMeasurementValue.ToString()));
            
            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            request[3] = (byte)data.requestedValue;

            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Requested Value = {2}", "IF_Lib", data.deviceID.ToString(), data.requestedValue.ToString()));
        }
    }
}
