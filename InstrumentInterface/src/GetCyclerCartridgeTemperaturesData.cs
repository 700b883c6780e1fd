/*
 * Data-contract record for a cycler cartridge temperature read: an eResultCode plus twelve float
 * sensor readings numbered 1 to 12. The constructor passes its eDevice to the DeviceData base
 * constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract] // defines Serializable object
    public class GetCyclerCartridgeTemperaturesData : DeviceData {
        public GetCyclerCartridgeTemperaturesData(eDevice device) : base(device) {
        }

        [DataMember]
        public eResultCode ResultCode {
            get;
            set;
        }

        /// <summary>
        /// Each sensor has its own data member rather than a slot in an array, so the serialized
        /// contract names every reading by its property name, and adding a sensor means adding
        /// another property.
        /// </summary>
        [DataMember]
        public float CartridgeSensor1Temperature { get; set; }

        [DataMember]
        public float CartridgeSensor2Temperature { get; set; }

        [DataMember]
        public float CartridgeSensor3Temperature { get; set; }

        [DataMember]
        public float CartridgeSensor4Temperature { get; set; }

        [DataMember]
        public float CartridgeSensor5Temperature { get; set; }

        [DataMember]
        public float CartridgeSensor6Temperature { get; set; }

        [DataMember]
        public float CartridgeSensor7Temperature { get; set; }

        [DataMember]
        public float CartridgeSensor8Temperature { get; set; }

        [DataMember]
        public float CartridgeSensor9Temperature { get; set; }
        
        [DataMember]
        public float CartridgeSensor10Temperature { get; set; }
        
        [DataMember]
        public float CartridgeSensor11Temperature { get; set; }
        
        [DataMember]
        public float CartridgeSensor12Temperature { get; set; }
    } //end class GetCyclerCartridgeTemperaturesData
} //end namespace
