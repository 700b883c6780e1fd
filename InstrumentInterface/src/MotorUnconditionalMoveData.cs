/*
 * Data-contract record for an unconditional motor move. The request holds the steps to move, a
 * velocity and an acceleration, all as floats, and the reply holds a byte result code. The
 * constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotorUnconditionalMoveData : DeviceData {
        /// <summary>
        /// DEVICE_BUSY is written 0x4 but equals the 0x04 used elsewhere. eInvalidDistance aliases
        /// INVALID_STEPS_TO_MOVE, and 0x30, 0x31 and 0xFF exist only under driver names; aliases
        /// cannot appear as separate labels in one switch.
        /// </summary>
        public enum eMotorUnconditionalMoveResult : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x4,
            OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS = 0x10,
            INVALID_VELOCITY = 0x11,
            INVALID_ACCELERATION = 0x12,
            INVALID_STEPS_TO_MOVE = 0x13,

            // names used by the drivers
            eMOTOR_UNCONDITIONAL_MOVE_COMMAND_ERROR_SUCCESS = SUCCESS,
            eMOTOR_UNCONDITIONAL_MOVE_COMMAND_ERROR_MOVE_IN_PROGRESS = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eSuccess = SUCCESS,
            eGenericError = GENERIC_ERROR,
            eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eBusy = DEVICE_BUSY,
            eMoveAlreadyStarted = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eMotorNotInitialized = 0x30,
            eUnconnectedDriver = 0x31,
            eUnknown = 0xFF,
            eInvalidDistance = INVALID_STEPS_TO_MOVE,
        }


        public MotorUnconditionalMoveData(eDevice device) : base(device) {
        }

        [DataMember]
        public float stepsToMove { get; set; }

        [DataMember]
        public float velocity_stpsec { get; set; }

        [DataMember]
        public float acceleration_stp_per_squareSec { get; set; }

        [DataMember]
        public eMotorUnconditionalMoveResult ResultCode { get; set; }
    } //end class MotorUnconditionalMoveData
} //end namespace InstrumentInterface
