/*
 * Carries a generic device error or debug report, with a 16-bit extra value and a float extra
 * value.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class GenericErrorData : DeviceData
    {
        public enum eGenericErrorResult : byte
        {
            DEBUG_INFORMATION         = 0,
            ERROR_GENERIC             = 0x01,
            COMMUNICATION_ERROR       = 0x10,
            ERROR_RESERVED_1          = 0x11,
            ERROR_RESERVED_2          = 0x12,
            ERROR_RESERVED_3          = 0x13,
        }
        /// <summary>
        /// This is stored as a plain byte, so it must be cast to eGenericErrorResult to compare
        /// with the names. Here 0 means DEBUG_INFORMATION, not success.
        /// </summary>
        [DataMember]
        public byte ResultCode { get; set; }
        [DataMember]
        public ushort additionalInformation1 { get; set; }
        [DataMember]
        public float additionalInformation2 { get; set; }


        public GenericErrorData(eDevice device) : base(device) { }
    }
}
