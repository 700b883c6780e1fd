/*
 * Data-contract record for reading a stored parameter. The request gives a 16-bit index, and the
 * reply gives a 32-bit unsigned value and a byte result code. The constructor passes its eDevice
 * to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class ReadParameterData : DeviceData {
        /// <summary>
        /// ERR_INDEX_OUT_OF_RANGE and ERR_READING_EEPROM are aliases for 0x10 and 0x11.
        /// </summary>
        public enum eReadParameterResultCode : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            INVALID_INDEX = 0x10,
            EEPROM_READ_ERROR = 0x11,

            // names used by the drivers
            eSuccess = SUCCESS,
            ERR_INDEX_OUT_OF_RANGE = INVALID_INDEX,
            ERR_READING_EEPROM = EEPROM_READ_ERROR,
        }


        public ReadParameterData(eDevice device) : base(device) {
        }

        [DataMember]
        public ushort ParameterIndex { get; set; }

        [DataMember]
        public uint ParameterValue { get; set; }

        [DataMember]
        public eReadParameterResultCode ResultCode { get; set; }
    } //end class ReadParameterData
} //end namespace InstrumentInterface
