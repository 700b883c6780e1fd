/*
 * Data-contract record for reading one RGB sensor. The request names a sensor ID byte, and the
 * reply carries a byte result code plus red, green, blue and clear channel values, each from 0 to
 * 65535. The constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class RGBSensorData : DeviceData {
        /// <summary>
        /// OK, SENSOR_ID_INVALID and I2C are driver aliases for SUCCESS, 0x10 and 0x11.
        /// </summary>
        public enum eRGBSensorResultCode : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            INVALID_SENSOR_ID = 0x10,
            COMMUNICATION_ERROR_ON_I2C = 0x11,

            // names used by the drivers
            OK = SUCCESS,
            SENSOR_ID_INVALID = INVALID_SENSOR_ID,
            I2C = COMMUNICATION_ERROR_ON_I2C,
        }


        public RGBSensorData(eDevice device) : base(device) {
        }

        [DataMember]
        public byte SensorID { get; set; }

        [DataMember]
        public eRGBSensorResultCode ResultCode { get; set; }

        [DataMember]
        public ushort RedValue { get; set; }

        [DataMember]
        public ushort GreenValue { get; set; }

        [DataMember]
        public ushort BlueValue { get; set; }

        [DataMember]
        public ushort ClearValue { get; set; }
    } //end class RGBSensorData
} //end namespace InstrumentInterface
