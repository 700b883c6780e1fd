/*
 * Data-contract record for a cycler gradient-temperature command: a ramp rate, six zone setpoints
 * split into L0–L2 and R0–R2, and a byte result code. The constructor passes its eDevice to the
 * DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class CyclerGradientTemperatureData : DeviceData {
        /// <summary>
        /// Codes 0x00–0x04 match the common codes of the other command records, and 0x10–0x13 are
        /// specific to this command; the byte backing lets a code fit in one byte.
        /// </summary>
        public enum eCyclerGradientTemperatureResult : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            INVALID_TEMPERATURE = 0x10,
            INVALID_RAMP_RATE = 0x11,
            CYCLER_IS_DISABLED = 0x12,
            CYCLER_NOT_INITIALIZED = 0x13
        }


        public CyclerGradientTemperatureData(eDevice device) : base(device) {
        }

        [DataMember]
        public float rampRate_degreesPerSec { get; set; }

        [DataMember]
        public float temperatureForZoneL0_degrees { get; set; }

        [DataMember]
        public float temperatureForZoneL1_degrees { get; set; }

        [DataMember]
        public float temperatureForZoneL2_degrees { get; set; }

        [DataMember]
        public float temperatureForZoneR0_degrees { get; set; }

        [DataMember]
        public float temperatureForZoneR1_degrees { get; set; }

        [DataMember]
        public float temperatureForZoneR2_degrees { get; set; }

        [DataMember]
        public eCyclerGradientTemperatureResult ResultCode { get; set; }
    } //end class CyclerGradientTemperatureData
} //end namespace InstrumentInterface
