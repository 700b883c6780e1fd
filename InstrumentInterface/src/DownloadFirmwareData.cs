/*
 * Names, by path, the firmware file to load onto one device.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
    public class DownloadFirmwareData : DeviceData
	{
        [DataMember]
        public string pathToFile { get; set; }

        public DownloadFirmwareData(eDevice device) : base(device) { }
	}
}
