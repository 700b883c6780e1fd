/*
 * Reports a cycler error for one device as a single eCyclerError value.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class CyclerErrorData : DeviceData
    {
        [DataMember]
        public eCyclerError ErrorBit { get; set; }

        public CyclerErrorData(eDevice device) : base(device) { }
    }
}
