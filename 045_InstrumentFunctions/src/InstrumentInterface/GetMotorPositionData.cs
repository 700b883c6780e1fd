using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class GetMotorPositionData : DeviceData
    {
        public enum eMeasurementMethod : byte
        {
            MOTOR_CONTROLLER_XACTUAL = 0x00,
            ENCODER_XENC             = 0x01
        }

        public enum eGetMotorPositionResultCode : byte
        {
              SUCCESS                             = 0x00,
              GENERIC_ERROR                       = 0x01,
              INVALID_COMMAND_FOR_DEVICE          = 0x02,
              COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
              DEVICE_BUSY                         = 0x04,
              INVALID_MEASUREMENT_METHOD          = 0x10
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
