using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class LEDCurrentData : DeviceData
    {
        public enum eLedCurrentResult : byte
        {
            SUCCESS                             = 0x00,
            GENERIC_ERROR                       = 0x01,
            INVALID_COMMAND_FOR_DEVICE          = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
            DEVICE_BUSY                         = 0x04,
            INVALID_CURRENT_VALUE               = 0x10
        }
        [DataMember]
        public float targetLEDCurrentValue { get; set; }
        [DataMember]
        public eLedCurrentResult ResultCode         { get; set; }

        public LEDCurrentData(eDevice device) : base(device) { }
    }
}
