/*
 * Data-contract record for storing a parameter. The request gives a 16-bit index and a 32-bit
 * unsigned value, and the reply gives a byte result code. It mirrors ReadParameterData, except
 * that 0x11 means an EEPROM write error and there are no driver aliases.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class StoreParameterData : DeviceData {
        public enum eStoreParameterResultCode : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            INVALID_INDEX = 0x10,
            EEPROM_WRITE_ERROR = 0x11,
        }


        public StoreParameterData(eDevice device) : base(device) {
        }

        [DataMember]
        public ushort ParameterIndex { get; set; }

        [DataMember]
        public uint ParameterValue { get; set; }

        [DataMember]
        public eStoreParameterResultCode ResultCode { get; set; }
    } //end class StoreParameterData
} //end namespace InstrumentInterface
