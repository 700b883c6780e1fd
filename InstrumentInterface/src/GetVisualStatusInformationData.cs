/*
 * Reads the red, green and blue intensities, each 0 to 255, of the visual status group chosen by
 * GroupID, with a result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class GetVisualStatusInformationData : DeviceData
    {
        /// <summary>
        /// 0x10 rejects the group ID and 0x11 reports an I2C failure; this enum has no driver alias
        /// names.
        /// </summary>
        public enum VisualStatusInformationResult : byte
        {
              SUCCESS                             = 0x00,
              GENERIC_ERROR                       = 0x01,
              INVALID_COMMAND_FOR_DEVICE          = 0x02,
              COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
              DEVICE_BUSY                         = 0x04,
              INVALID_GROUP_ID                    = 0x10,
              COMMUNICATION_ERROR_ON_I2C          = 0x11
        }


        [DataMember]
        public byte GroupID { get; set; }
        [DataMember]
        public VisualStatusInformationResult ResultCode { get; set; }
        [DataMember]
        public byte intensityValueRed   { get; set; }
        [DataMember]
        public byte intensityValueGreen { get; set; }
        [DataMember]
        public byte intensityValueBlue  { get; set; }


        public GetVisualStatusInformationData(eDevice device) : base(device) { }
    }
}
