/*
 * Data-contract record answering a motor status query with an eResultCode, an eMotorStatus and an
 * eMotorError; the constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotorStatusData : DeviceData {
        public MotorStatusData(eDevice device) : base(device) {
        }

        [DataMember]
        public eResultCode ResultCode { get; set; }

        [DataMember]
        public eMotorStatus motorStatus { get; set; }

        [DataMember]
        public eMotorError motorError { get; set; }
    } //end class MotorStatusData
} //end namespace InstrumentInterface
