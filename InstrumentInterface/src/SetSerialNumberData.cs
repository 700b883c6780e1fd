/*
 * Data-contract record for writing a serial number. The request carries the number as a signed
 * byte array, and the reply carries a byte result code with protocol and driver names. The
 * constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract] // defines Serializable object
    public class SetSerialNumberData : DeviceData {
        /// <summary>
        /// eSetSerialNumber_Ok, ERR_ILLEGAL_CHARACTERS and ERR_WRITE_TO_FLASH_MEMORY are aliases
        /// for 0x00, 0x10 and 0x11.
        /// </summary>
        public enum eSetSerialNumberResult : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            INVALID_CHARACTERS = 0x10,
            FLASH_WRITE_ERROR = 0x11,

            // names used by the drivers
            eSetSerialNumber_Ok = SUCCESS,
            ERR_ILLEGAL_CHARACTERS = INVALID_CHARACTERS,
            ERR_WRITE_TO_FLASH_MEMORY = FLASH_WRITE_ERROR,
        }


        public SetSerialNumberData(eDevice device) : base(device) {
        }

        [DataMember]
        public sbyte[] serialNumber { get; set; }

        [DataMember]
        public eSetSerialNumberResult ResultCode { get; set; }
    } //end class SetSerialNumberData
} //end namespace InstrumentInterface
