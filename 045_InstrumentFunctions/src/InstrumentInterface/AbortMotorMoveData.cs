using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class AbortMotorMoveData : DeviceData
    {
        public enum eAbortMotorMove : byte
        {
            SUCCESS                             = 0x00,
            GENERIC_ERROR                       = 0x01,
            INVALID_COMMAND_FOR_DEVICE          = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
            DEVICE_BUSY                         = 0x04,
            NO_MOVEMENT_COMMAND_ACTIVE          = 0x10
        }
        
        
        [DataMember]
        public eAbortMotorMove ResultCode { get; set; }

        public AbortMotorMoveData(eDevice device) : base(device) { }
    }
}
