/*
 * Carries the result of a request to stop a motor movement for one device, as a single
 * serializable result code on top of the device ID from DeviceData.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class AbortMotorMoveData : DeviceData
    {
        /// <summary>
        /// Codes 0x00 to 0x04 repeat the shared result set and 0x10 is specific to aborting.
        /// ResultCode defaults to 0, so a new instance reads as SUCCESS until it is set.
        /// </summary>
        public enum eAbortMotorMove : byte
        {
            SUCCESS                             = 0x00,
            GENERIC_ERROR                       = 0x01,
            INVALID_COMMAND_FOR_DEVICE          = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
            DEVICE_BUSY                         = 0x04,
            NO_MOVEMENT_COMMAND_ACTIVE          = 0x10,

            // names used by the drivers
            ABORT_MOVE_SUCCESS = SUCCESS,
            eABORT_MOVE_COMMAND_SUCCESS = SUCCESS,
            ABORT_MOVE_GENERIC_ERROR = GENERIC_ERROR,
            eABORT_MOVE_COMMAND_ERROR = GENERIC_ERROR,
            ABORT_MOVE_RESULT_INVALID_COMMAND = INVALID_COMMAND_FOR_DEVICE,
            ABORT_MOVE_NOT_ALLOWED = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            ABORT_MOVE_RESULT_BUSY = DEVICE_BUSY,
            ABORT_MOVE_NOT_PROCESSING = NO_MOVEMENT_COMMAND_ACTIVE,
            ABORT_MOVE_UNKNOWN = 0xFF,
        }
        
        
        [DataMember]
        public eAbortMotorMove ResultCode { get; set; }

        public AbortMotorMoveData(eDevice device) : base(device) { }
    }
}
