/*
 * Reads a motor's current position as a float from the source picked by MeasurementMethod, with a
 * result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class GetMotorPositionData : DeviceData
    {
        /// <summary>
        /// 0 selects MOTOR_CONTROLLER_XACTUAL and 1 selects ENCODER_XENC, and the driver names
        /// alias these two values. Since 0 is the default, a new instance uses the motor controller
        /// unless the method is set.
        /// </summary>
        public enum eMeasurementMethod : byte
        {
            MOTOR_CONTROLLER_XACTUAL = 0x00,
            ENCODER_XENC             = 0x01,

            // names used by the drivers
            eMEASUREMENT_METHOD_STEPPER = MOTOR_CONTROLLER_XACTUAL,
            eMEASUREMENT_METHOD_ENCODER = ENCODER_XENC,
        }

        /// <summary>
        /// 0x10 rejects any other measurement method, such as 2. eUnknown (0xFF) is a driver-only
        /// value with no protocol name.
        /// </summary>
        public enum eGetMotorPositionResultCode : byte
        {
              SUCCESS                             = 0x00,
              GENERIC_ERROR                       = 0x01,
              INVALID_COMMAND_FOR_DEVICE          = 0x02,
              COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
              DEVICE_BUSY                         = 0x04,
              INVALID_MEASUREMENT_METHOD          = 0x10,

              // names used by the drivers
              eRESULT_CODE_SUCCESS = SUCCESS,
              eSuccess = SUCCESS,
              eGenericError = GENERIC_ERROR,
              eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
              eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
              eBusy = DEVICE_BUSY,
              eInvalidMotorPositionMethod = INVALID_MEASUREMENT_METHOD,
              eUnknown = 0xFF,
        }


        [DataMember]
        public eMeasurementMethod MeasurementMethod { get; set; }
        [DataMember]
        public eGetMotorPositionResultCode ResultCode { get; set; }
        [DataMember]
        public float ActPos_stp { get; set; }

        public GetMotorPositionData(eDevice device) : base(device) { }
    }
}
