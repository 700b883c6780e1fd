/*
 * Sets or reports a cycler target temperature and ramp rate as floats, with a result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class CyclerTemperatureData : DeviceData
    {
        /// <summary>
        /// Codes 0x10 to 0x13 are specific to this command: a rejected temperature or ramp rate, or
        /// a cycler that is disabled or not initialized. Codes 0x00 to 0x04 follow the shared set.
        /// </summary>
        public enum eCyclerTemperatureResult : byte
        {
              SUCCESS                             = 0x00
            , GENERIC_ERROR                       = 0x01
            , INVALID_COMMAND_FOR_DEVICE          = 0x02
            , COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03
            , DEVICE_BUSY                         = 0x04
            , INVALID_TEMPERATURE                 = 0x10
            , INVALID_RAMP_RATE                   = 0x11
            , CYCLER_IS_DISABLED                  = 0x12
            , CYCLER_NOT_INITIALIZED              = 0x13
        }

        [DataMember]
        public float  rampRate_degreesPerSec { get; set; }
        [DataMember]
        public float  temperature_degrees    { get; set; }
        [DataMember]
        public eCyclerTemperatureResult ResultCode         { get; set; }

        public CyclerTemperatureData(eDevice device) : base(device) { }
    }
}
