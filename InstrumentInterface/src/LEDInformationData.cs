/*
 * Returns an LED's actual current, error code and digital power output status, with the shared
 * result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class LEDInformationData : DeviceData
    {
        [DataMember]
        public eResultCode ResultCode { get; set; }
        [DataMember]
        public float ActualLEDCurrentValue { get; set; }
        [DataMember]
        public eLEDErrorCode ErrorCode { get; set; }
        [DataMember]
        public eDigitalPowerOutputStatus DigitalPowerOutputStatus { get; set; }

        public LEDInformationData(eDevice device) : base(device) { }
    }
}
