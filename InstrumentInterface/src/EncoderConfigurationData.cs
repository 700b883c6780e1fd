/*
 * Sets or reports a motor encoder's counts per step and its polarity, with a result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class EncoderConfigurationData : DeviceData
    {
        /// <summary>
        /// This is a plain enum, not a flags enum: only 0 (not inverted) and 1 (inverted) are
        /// named.
        /// </summary>
        public enum eEncoderConfigFlag : byte
        {
            ENCODER_POLARITY_NOT_INVERT = 0x00,
            ENCODER_POLARITY_INVERT     = 0x01,
        }

        /// <summary>
        /// 0x10 rejects the parameters. The driver names alias the same values, with two names for
        /// SUCCESS, so Enum.ToString may return any of a value's names. eEncoderUnknown (0xFF) has
        /// no protocol counterpart.
        /// </summary>
        public enum eEncoderConfigResultCode : byte
        {
            SUCCESS                    = 0x00,
            GENERIC_ERROR              = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
            DEVICE_BUSY                = 0x04,
            INVALID_PARAMETERS  = 0x10,

            // names used by the drivers
            eRESULT_CODE_SUCCESS = SUCCESS,
            eEncoderSuccess = SUCCESS,
            eEncoderGenericError = GENERIC_ERROR,
            eEncoderInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eEncoderCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eEncoderBusy = DEVICE_BUSY,
            eEncoderInvalidParameter = INVALID_PARAMETERS,
            eEncoderUnknown = 0xFF,
        }


        [DataMember]
        public float                    EncoderCountsPerStep { get; set; }
        [DataMember]
        public eEncoderConfigFlag       Encoder_flags        { get; set; }
        [DataMember]
        public eEncoderConfigResultCode ResultCode           { get; set; }


        public EncoderConfigurationData(eDevice device) : base(device) { }
    }
}
