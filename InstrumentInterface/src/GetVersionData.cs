/*
 * Returns a device's firmware major, minor and patch version bytes and its implemented 16-bit
 * protocol version, with the shared result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
	public class GetVersionData : DeviceData
	{
	    [DataMember]
	    public eResultCode result { get; set; }

		[DataMember]
		public byte firmwareMajorVer { get; set; }

		[DataMember]
		public byte firmwareMinorVer { get; set; }

        [DataMember]
        public byte firmwarePatchVer { get; set; }

        [DataMember]
        public ushort implProtocolVer { get; set; }

        public GetVersionData(eDevice device) : base(device) { }
	}
}
