/*
 * Data-contract record for a finished motion, holding the motor status and the final position as a
 * float; the constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotionCompletedData : DeviceData {
        public MotionCompletedData(eDevice device) : base(device) {
        }

        [DataMember]
        public eMotorStatus motorStatus { get; set; }

        [DataMember]
        public float FinalPosition { get; set; }
    } //end class MotionCompletedData
} //end namespace InstrumentInterface
