/*
 * Sets an LED target current as a float and returns an LED-specific result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class LEDCurrentData : DeviceData
    {
        /// <summary>
        /// DONE, FATAL_ERROR and ERROR_USER_BAD_VALUE alias protocol values. Codes 0x20 to 0x22 are
        /// separate driver-only codes outside the shared 0x00 to 0x04 set and 0x10.
        /// </summary>
        public enum eLedCurrentResult : byte
        {
            SUCCESS                             = 0x00,
            GENERIC_ERROR                       = 0x01,
            INVALID_COMMAND_FOR_DEVICE          = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
            DEVICE_BUSY                         = 0x04,
            INVALID_CURRENT_VALUE               = 0x10,

            // names used by the drivers
            DONE = SUCCESS,
            FATAL_ERROR = GENERIC_ERROR,
            ERROR_USER_BAD_VALUE = INVALID_CURRENT_VALUE,
            ALREADY_EXISTING_ID = 0x20,
            FATAL_ERROR_NOT_INITIALIZED = 0x21,
            FATAL_ERROR_VERSION_MISMATCH = 0x22,
        }
        [DataMember]
        public float targetLEDCurrentValue { get; set; }
        [DataMember]
        public eLedCurrentResult ResultCode         { get; set; }

        public LEDCurrentData(eDevice device) : base(device) { }
    }
}
