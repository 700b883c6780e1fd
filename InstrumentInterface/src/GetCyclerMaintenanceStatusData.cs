/*
 * Data-contract record for a cycler maintenance-status query, holding an eResultCode and a
 * one-byte progress value; the constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract] // defines Serializable object
    public class GetCyclerMaintenanceStatusData : DeviceData {
        public GetCyclerMaintenanceStatusData(eDevice device) : base(device) {
        }

        [DataMember]
        public eResultCode ResultCode {
            get;
            set;
        }

        [DataMember]
        public byte MaintenanceProgress { get; set; }
    } //end class GetCyclerMaintenanceStatusData
} //end namespace
