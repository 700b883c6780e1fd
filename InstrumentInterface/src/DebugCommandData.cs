/*
 * Carries a raw debug payload to a device and returns a debug-specific result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class DebugCommandData : DeviceData
    {
        public enum eDebugResultCode : byte
        {
            SUCCESS                             = 0x00,
            GENERIC_ERROR                       = 0x01,
            INVALID_COMMAND_FOR_DEVICE          = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
            DEVICE_BUSY                         = 0x04,
            INVALID_DATA                        = 0x10
        }

        /// <summary>
        /// New instances start with an empty array, not null. Deserialization skips initializers,
        /// so a received object that lacks this member can still hold null.
        /// </summary>
        [DataMember]
        public byte[] DebugData {get; set;} = new byte[0];
        [DataMember]
        public eDebugResultCode ResultCode { get; set; }

        public DebugCommandData(eDevice device) : base(device) { }
    }
}
