/*
 * Data-contract record for a motor rotation move. The request holds an end position in steps, a
 * velocity and an acceleration, and the reply holds a byte result code whose enum lists protocol
 * names alongside driver aliases. The constructor passes its eDevice to the DeviceData base
 * constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotorRotationMoveData : DeviceData {
        /// <summary>
        /// The layout matches the other move-result enums up to 0x13; eInvalidRotation aliases
        /// INVALID_MOVEMENT_TARGET, and 0x30, 0x31 and 0xFF exist only as driver names.
        /// </summary>
        public enum eMotorRotationMoveResultCode : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS = 0x10,
            INVALID_VELOCITY = 0x11,
            INVALID_ACCELERATION = 0x12,
            INVALID_MOVEMENT_TARGET = 0x13,

            // names used by the drivers
            eMOTOR_RESULT_ROTATION_MOVE_COMMAND_SUCCESS = SUCCESS,
            eMOTOR_RESULT_ROTATION_MOVE_COMMAND_MOVE_IN_PROGRESS = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eSuccess = SUCCESS,
            eGenericError = GENERIC_ERROR,
            eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eBusy = DEVICE_BUSY,
            eMoveAlreadyStarted = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eMotorNotInitialized = 0x30,
            eUnconnectedDriver = 0x31,
            eUnknown = 0xFF,
            eInvalidRotation = INVALID_MOVEMENT_TARGET,
        }


        public MotorRotationMoveData(eDevice device) : base(device) {
        }

        /// <summary>
        /// Position, velocity and acceleration are floats, so fractional step values can be
        /// represented.
        /// </summary>
        [DataMember]
        public float Endposition_stps { get; set; }

        [DataMember]
        public float Velocity_stpsPerSec { get; set; }

        [DataMember]
        public float Acceleration_stpsPerSquareSec { get; set; }

        [DataMember]
        public eMotorRotationMoveResultCode ResultCode { get; set; }
    } //end class MotorRotationMoveData
} //end namespace InstrumentInterface
