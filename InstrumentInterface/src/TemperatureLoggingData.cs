/*
 * Data-contract record for a temperature log entry: an unsigned minute count, a one-byte counter,
 * and float readings for zones L0–L2 and R0–R2 plus ambient and heatsink. The constructor passes
 * its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class TemperatureLoggingData : DeviceData {
        public TemperatureLoggingData(eDevice device) : base(device) {
        }

        [DataMember]
        public uint dutyMinutes { get; set; }

        /// <summary>
        /// dutyCounter is a byte, so it holds only 0–255.
        /// </summary>
        [DataMember]
        public byte dutyCounter { get; set; }

        [DataMember]
        public float temperatureL0 { get; set; }

        [DataMember]
        public float temperatureL1 { get; set; }

        [DataMember]
        public float temperatureL2 { get; set; }

        [DataMember]
        public float temperatureR0 { get; set; }

        [DataMember]
        public float temperatureR1 { get; set; }

        [DataMember]
        public float temperatureR2 { get; set; }

        [DataMember]
        public float temperatureAmbient { get; set; }

        [DataMember]
        public float temperatureHeatsink { get; set; }
    } //end class TemperatureLoggingData
} //end namespace InstrumentInterface
