/*
 * Data-contract record for a motor event, pairing an eMotorStatus with an eMotorError; the
 * constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotorEventData : DeviceData {
        public MotorEventData(eDevice device) : base(device) {
        }

        [DataMember]
        public eMotorStatus motorStatus { get; set; }

        [DataMember]
        public eMotorError motorError { get; set; }
    } //end class MotorEventData
} //end namespace InstrumentInterface
