/*
 * Reports a firmware update result as a 16-bit set of error bits.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class FirmwareUpdatedData : DeviceData
    {
        /// <summary>
        /// SUCCESS is 0, meaning no bits are set. Errors combine, so 0x03 means COMMUNICATION_ERROR
        /// and INTERNAL_ERROR_1. HasFlag(SUCCESS) is true for any value.
        /// </summary>
        [System.Flags]
        public enum eFirmwareUpdateResult : ushort
        {
            SUCCESS                 = 0,
            COMMUNICATION_ERROR     = (1 << 0),
            INTERNAL_ERROR_1        = (1 << 1),
            INTERNAL_ERROR_2        = (1 << 2),
            INTERNAL_ERROR_3        = (1 << 3),
            INTERNAL_ERROR_4        = (1 << 4),
        }

        [DataMember]
        public eFirmwareUpdateResult ResultCode { get; set; }

        public FirmwareUpdatedData(eDevice device) : base(device) { }
    }
}
