/*
 * Carries raw debug bytes sent by a device; the array stays null until it is set.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class DebugEventData : DeviceData
    {
        [DataMember]
        public byte[] DebugData { get; set; }

        public DebugEventData(eDevice device) : base(device) { }
    }
}
