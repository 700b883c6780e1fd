/*
 * Returns the shared result code of a request to clear an LED error on a device.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class ClearLEDErrorData : DeviceData
    {
        [DataMember]
        public eResultCode ResultCode { get; set; }

        public ClearLEDErrorData(eDevice device) : base(device) { }
    }
}
