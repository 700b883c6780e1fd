/*
 * Reports a device-side error with a 16-bit op code alongside the error code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
	public class DeviceErrorData : DeviceData
    {
        /// <summary>
        /// No member is 0, so a new instance holds an unnamed value until ResultCode is set.
        /// </summary>
        public enum eDeviceErrorResultCode : byte
        {
            ERROR_GENERIC             = 0x01,
            COMMUNICATION_ERROR       = 0x10,
        }
        [DataMember]
        public eDeviceErrorResultCode ResultCode      { get; set; }
        [DataMember]
        public ushort receivedOpCode { get; set; }

        public DeviceErrorData(eDevice device) : base(device) { }
    }
}
