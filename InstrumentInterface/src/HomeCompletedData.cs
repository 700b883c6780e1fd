/*
 * Reports that homing finished, giving the motor status plus the flag position and the motor
 * position as floats.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class HomeCompletedData : DeviceData
    {
        [DataMember]
        public eMotorStatus motorStatus { get; set; }
        [DataMember]
        public float flagPosition { get; set; }
        [DataMember]
        public float motorPostition { get; set; }

        public HomeCompletedData(eDevice device) : base(device) { }
    }
}
