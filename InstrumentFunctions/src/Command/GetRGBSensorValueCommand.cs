/*
 * Asks one colour sensor, chosen by SensorID, for its raw readings and decodes the reply.
 * FillRequest places the ID in byte 3 of the request. ParseResponse stores the result code and
 * four unsigned 16-bit channel values in the same data object.
 */
using System;
using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetRGBSensorValueCommand : AbstractCommand<RGBSensorData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetRGBSensorValueCommand(RGBSensorData data) 
            : base(Opcode.GetRGBSensorValue, MessageLength.RestartDeviceRequest, MessageLength.StartMotorLimitswitchMoveRequest, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Red, green, blue and clear occupy consecutive byte pairs from byte 4 to byte 11,
            // each with its most significant byte first.
            byte[] redValue = new byte[]
            {
                bData[4], 
                bData[5]
            };

            byte[] greenValue = new byte[]
            { 
                bData[6], 
                bData[7]
            };

            byte[] blueValue = new byte[] 
            { 
                bData[8],
                bData[9]
            };

            byte[] clearValue = new byte[] 
            { 
                bData[10], 
                bData[11] 
            };

            // Reversing on little-endian hosts lets ToUInt16 read the big-endian pairs correctly:
            // 0x03 0xE8 becomes 1000, whereas left unreversed it would read as 59395.
            if ( BitConverter.IsLittleEndian )
            {
                Array.Reverse(redValue);

                Array.Reverse(greenValue);

                Array.Reverse(blueValue);

                Array.Reverse(clearValue);
            }

            // The result code uses the sensor-specific enum rather than the shared eResultCode.
            data.ResultCode = (RGBSensorData.eRGBSensorResultCode)bData[3];

            data.RedValue = BitConverter.ToUInt16(redValue, 0);

            data.GreenValue = BitConverter.ToUInt16(greenValue, 0);

            data.BlueValue = BitConverter.ToUInt16(blueValue, 0);

            data.ClearValue = BitConverter.ToUInt16(clearValue, 0);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Raw Values: Red = {2} , Green = {3} , Blue = {4} , Clear = {5}", "IF_Lib", data.deviceID.ToString(), data.RedValue, data.GreenValue, data.BlueValue, data.ClearValue));
            
            return eRETURN_VALUES.ESUCCESS;
        }

        /// <summary>
        /// Only byte 3 is written; the SensorID byte is sent as it is, with no range check here.
        /// </summary>
        protected override void FillRequest(byte[] request)
        {
            request[3] = data.SensorID;

            m_logger.LogInfo(string.Format("{0} [{1}] [-->] SensorID = {2}", "IF_Lib", data.deviceID.ToString(), data.SensorID.ToString()));
        }
    }
}
