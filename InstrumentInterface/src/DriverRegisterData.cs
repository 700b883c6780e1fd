/*
 * Reads or writes one driver register, using an 8-bit address, a 32-bit value and the shared
 * result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class DriverRegisterData : DeviceData
    {
        [DataMember]
        public byte registerAddress { get; set; }
        [DataMember]
        public uint registerValue { get; set; }
        [DataMember]
        public eResultCode ResultCode { get; set; }

        public DriverRegisterData(eDevice device) : base(device) { }
    }
}
