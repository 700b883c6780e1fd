/*
 * Holds a cycler's identity and usage counters, with the shared result code: block type, firmware
 * major and minor version, serial number, duty minutes and the count of temperature changes.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
	public class CyclerInformationData : DeviceData
	{
	    [DataMember]
        public eResultCode result { get; set; }
	    [DataMember]
        public ushort cyclerBlockType { get; set; }
	    [DataMember]
        public byte firmwareMajorVer { get; set; }
	    [DataMember]
        public byte firmwareMinorVer { get; set; }
	    [DataMember]
        public sbyte[] serialNumber { get; set; }
	    [DataMember]
        public uint dutyMinutes { get; set; }
	    [DataMember]
        public uint temperatureChanges { get; set; }

        public CyclerInformationData(eDevice device) : base(device) { }
	}
}
