/*
 * Returns the shared result code of a clear-fault request for one device.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class ClearFaultData : DeviceData
    {
        [DataMember]
        public eResultCode result { get; set; }

        public ClearFaultData(eDevice device) : base(device) { }
    }
}
