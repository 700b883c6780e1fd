/*
 * Starts homing a motor with a velocity, an acceleration, a homing current and an rfu float, and
 * returns the home result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class HomeMotorData : DeviceData
    {
        [DataMember]
        public float velocity_stpsec { get; set; }
        [DataMember]
        public float rfu { get; set; }
        [DataMember]
        public float acceleration_stp_per_squareSec { get; set; }
        [DataMember]
        public float homing_current_A { get; set; }
        [DataMember]
        public eMotorHomeResult ResultCode { get; set; }

        public HomeMotorData(eDevice device) : base(device) { }
    }
}
