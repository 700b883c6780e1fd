/*
 * Returns a motor's stored configuration, with a result code: step limits, travel and hold
 * currents, flags, microsteps per step, home offset, velocity thresholds and a signed threshold
 * byte. Its flags reuse the enum nested in SetMotorConfigurationData, so reading and writing share
 * one flag type.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class GetMotorConfigurationData : DeviceData
    {
        /// <summary>
        /// 0x10 reports an uninitialized motor. The driver names alias the protocol values, while
        /// eUnknown (0xFF) has no protocol counterpart.
        /// </summary>
        public enum eMotorConfigResultCode : byte
        {
              SUCCESS                             = 0x00
            , GENERIC_ERROR                       = 0x01
            , INVALID_COMMAND_FOR_DEVICE          = 0x02
            , COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03
            , DEVICE_BUSY                         = 0x04
            , MOTOR_NOT_INITIALIZED               = 0x10,

            // names used by the drivers
            eRESULT_CODE_SUCCESS = SUCCESS,
            eSuccess = SUCCESS,
            eGenericError = GENERIC_ERROR,
            eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eBusy = DEVICE_BUSY,
            eMotorNotInitialized = MOTOR_NOT_INITIALIZED,
            eUnknown = 0xFF,
        }
        [DataMember]
        public eMotorConfigResultCode ResultCode { get; set; }
        /// <summary>
        /// The limits, offset and velocity thresholds are 16-bit signed, so they range from -32768
        /// to 32767; microStepPerStep ranges from 0 to 255 and sgThrs from -128 to 127.
        /// </summary>
        [DataMember]
        public short lowerMotLimit_stp { get; set; }
        [DataMember]
        public short upperMotLimit_stp { get; set; }
        [DataMember]
        public float travelCurrent_A { get; set; }
        [DataMember]
        public float holdCurrent_A { get; set; }
        [DataMember]
        public SetMotorConfigurationData.eMotorFlags motorFlags { get; set; }
        [DataMember]
        public byte  microStepPerStep { get; set; }
        [DataMember]
        public short homeOffset_stp { get; set; }
        [DataMember]
        public short lowerVelocityThrs_stpsec { get; set; }
        [DataMember]
        public short upperVelocityThrs_stpsec { get; set; }
        [DataMember]
        public sbyte sgThrs { get; set; }

        public GetMotorConfigurationData(eDevice device) : base(device) { }
    }
}
