/*
 * Sends one sensor ID and decodes the measured distance that comes back. FillRequest writes the ID
 * into the request, and ParseResponse later stores the device's result code and a 32-bit unsigned
 * distance in the same data object.
 */
using System;
using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetDistanceMeasurementResultCommand : AbstractCommand<DistanceMeasurementData>
    {
        /// <summary>
        /// The class constructor initializes the base class.
        /// </summary>
        public GetDistanceMeasurementResultCommand(DistanceMeasurementData data) 
            : base(Opcode.GetDistanceMeasurementResult, MessageLength.RestartDeviceRequest, MessageLength.SetEncoderConfigurationRequest, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Bytes 4 to 7 hold the distance most significant byte first; copying them into a
            // separate array lets them be reversed without altering bData.
            byte[] MeasuredDistance = new byte[]
            {
                bData[4], 
                bData[5], 
                bData[6], 
                bData[7]
            };

            if ( BitConverter.IsLittleEndian )
            {
                Array.Reverse(MeasuredDistance);
            }

            data.ResultCode = (DistanceMeasurementData.eDistanceMeasurementResultCode)bData[3];

            data.MeasuredDistance = BitConverter.ToUInt32(MeasuredDistance, 0);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Measured Distance = {2}", "IF_Lib", data.deviceID.ToString(), data.MeasuredDistance.ToString()));
            
            // ESUCCESS is returned whatever the device reported, so callers must check
            // data.ResultCode.
            return eRETURN_VALUES.ESUCCESS;
        }

        /// <summary>
        /// The sensor ID goes into byte 3 of the request, the same position the response uses for
        /// its result code.
        /// </summary>
        protected override void FillRequest(byte[] request)
        {
            request[3] = data.SensorID;

            m_logger.LogInfo(string.Format("{0} [{1}] [-->] SensorID = {2}", "IF_Lib", data.deviceID.ToString(), data.SensorID.ToString()));
        }
    }
}
