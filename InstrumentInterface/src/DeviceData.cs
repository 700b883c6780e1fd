/*
 * Base of all the message types here, holding the device ID passed to each constructor.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
	public class DeviceData
	{
	    [DataMember]
	    public eDevice deviceID { get; set; }

        public DeviceData(eDevice device)
        {
            deviceID = device;
        }
    }
}
