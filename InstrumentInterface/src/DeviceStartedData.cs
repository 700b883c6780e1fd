/*
 * Reports a device start with an options byte and a bootloader version byte.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
	public class DeviceStartedData : DeviceData
	{
		[DataMember]
		public byte OptionsBit { get; set; }

		[DataMember]
		public byte BootloaderVersion { get; set; }

		public DeviceStartedData(eDevice device) : base(device) { }
	}
}
