/*
 * Data-contract record answering a presence query with an eResultCode and a plate detection
 * status; the constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class PresenceStatusData : DeviceData {
        public PresenceStatusData(eDevice device) : base(device) {
        }

        [DataMember]
        public eResultCode ResultCode {
            get;
            set;
        }

        [DataMember]
        public eDetectionStatus PlateDetectionStatus { get; set; }
    } //end class PresenceStatusData
} //end namespace InstrumentInterface
