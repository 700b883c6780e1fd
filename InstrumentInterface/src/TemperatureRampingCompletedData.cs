/*
 * Data-contract record for a completed temperature ramp. It holds a status typed by
 * CyclerStatusData's nested enum and the final temperatures of zones L0–L2 and R0–R2, the same
 * zones CyclerGradientTemperatureData sets. The constructor passes its eDevice to the DeviceData
 * base constructor.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class TemperatureRampingCompletedData : DeviceData
    {
        public TemperatureRampingCompletedData(eDevice device) : base(device)
        {
        }

        [DataMember]
        public CyclerStatusData.CyclerStatusBit Status { get; set; }

        [DataMember]
        public float FinalTemperatureForZoneL0 { get; set; }

        [DataMember]
        public float FinalTemperatureForZoneL1 { get; set; }

        [DataMember]
        public float FinalTemperatureForZoneL2 { get; set; }

        [DataMember]
        public float FinalTemperatureForZoneR0 { get; set; }

        [DataMember]
        public float FinalTemperatureForZoneR1 { get; set; }

        [DataMember]
        public float FinalTemperatureForZoneR2 { get; set; }
    } //end class TemperatureRampingCompletedData
} //end namespace InstrumentInterface
