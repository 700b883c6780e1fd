/*
 * Data-contract record for a cycler temperature read: an eResultCode, six Peltier zone readings
 * numbered 1 to 6, and ambient and heatsink readings, all float. The constructor passes its
 * eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract] // defines Serializable object
    public class GetCyclerTemperaturesData : DeviceData {
        public GetCyclerTemperaturesData(eDevice device) : base(device) {
        }

        [DataMember]
        public eResultCode ResultCode {
            get;
            set;
        }

        /// <summary>
        /// Zones are numbered 1–6 here but named L0–L2 and R0–R2 in the gradient and logging
        /// records, so code copying between them must map names explicitly.
        /// </summary>
        [DataMember]
        public float PeltierZone1Temperature { get; set; }

        [DataMember]
        public float PeltierZone2Temperature { get; set; }

        [DataMember]
        public float PeltierZone3Temperature { get; set; }

        [DataMember]
        public float PeltierZone4Temperature { get; set; }

        [DataMember]
        public float PeltierZone5Temperature { get; set; }

        [DataMember]
        public float PeltierZone6Temperature { get; set; }

        [DataMember]
        public float CyclerAmbientTemperature { get; set; }

        [DataMember]
        public float CyclerHeatsinkTemperature { get; set; }
    } //end class GetCyclerTemperaturesData
} //end namespace
