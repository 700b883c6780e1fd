/*
 * Data-contract record carrying a cycler cartridge serial number as signed bytes with an
 * eResultCode; the constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract] // defines Serializable object
    public class GetCyclerCartridgeSerialNumberData : DeviceData {
        public GetCyclerCartridgeSerialNumberData(eDevice device) : base(device) {
        }

        [DataMember]
        public eResultCode ResultCode {
            get;
            set;
        }

        [DataMember]
        public sbyte[] CyclerCartridgeSerialNumber { get; set; }
    } //end class GetCyclerCartridgeSerialNumberData
} //end namespace
