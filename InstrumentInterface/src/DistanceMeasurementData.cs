/*
 * Requests a distance reading from the sensor chosen by SensorID and returns the measured value as
 * an unsigned integer, with a result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class DistanceMeasurementData : DeviceData
    {
        /// <summary>
        /// 0x10 and 0x11 report a bad sensor ID or an I2C failure. OK, SENSOR_ID_INVALID and I2C
        /// are alias names, so a reply of 0x11 equals both COMMUNICATION_ERROR_ON_I2C and I2C.
        /// </summary>
        public enum eDistanceMeasurementResultCode : byte
        {
            SUCCESS                             = 0x00,
            GENERIC_ERROR                       = 0x01,
            INVALID_COMMAND_FOR_DEVICE          = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
            DEVICE_BUSY                         = 0x04,
            INVALID_SENSOR_ID                   = 0x10,
            COMMUNICATION_ERROR_ON_I2C          = 0x11,

            // names used by the drivers
            OK = SUCCESS,
            SENSOR_ID_INVALID = INVALID_SENSOR_ID,
            I2C = COMMUNICATION_ERROR_ON_I2C,
        }


        [DataMember]
        public byte                          SensorID             { get; set; }
        [DataMember]
        public eDistanceMeasurementResultCode ResultCode            { get; set; }
        [DataMember]
        public uint                          MeasuredDistance     { get; set; }


        public DistanceMeasurementData(eDevice device) : base(device) { }
    }
}
