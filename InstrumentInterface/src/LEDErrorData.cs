/*
 * Reports an LED error as a 16-bit status flag set plus an error code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class LEDErrorData : DeviceData
    {
        /// <summary>
        /// Only bit 0 is named, and FATAL aliases it, so a status of 0x0001 matches both names.
        /// </summary>
        [System.Flags]
        public enum eLEDStatus : ushort
        {
            TEMPERATURE_WARNING_THRESHOLD_REACHED = (1 << 0),

            // names used by the drivers
            FATAL = TEMPERATURE_WARNING_THRESHOLD_REACHED,
        }
        [DataMember]
        public eLEDStatus LEDStatus { get; set; }
        [DataMember]
        public eLEDErrorCode ErrorCode { get; set; }

        public LEDErrorData(eDevice device) : base(device) { }
    }
}
