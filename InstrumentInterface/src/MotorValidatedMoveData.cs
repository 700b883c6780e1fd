/*
 * Data-contract record for a validated motor move. The request holds a limit-switch movement
 * target, an end position, a velocity, an acceleration and an iteration limit, and the reply holds
 * a byte result code. The constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotorValidatedMoveData : DeviceData {
        public enum eMovementTarget : byte {
            LIMIT_SWITCH_AT_THE_END_OF_STANDARD_DIRECTION_OF_THE_AXIS = 0,
            LIMIT_SWITCH_AT_THE_END_OF_INVERTED_DIRECTION_OF_THE_AXIS = 1,
        }
        /// <summary>
        /// Here 0x14 and 0x15 mean an invalid iteration limit and an invalid start condition, while
        /// the limit-switch enum uses 0x14 for the start condition, so the same number can mean
        /// different things per command. eInvalidcDistance aliases INVALID_MOVEMENT_TARGET, and
        /// 0x32 exists only as a driver name.
        /// </summary>
        public enum eMotorValidateMoveResultCode : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS = 0x10,
            INVALID_VELOCITY = 0x11,
            INVALID_ACCELERATION = 0x12,
            INVALID_MOVEMENT_TARGET = 0x13,
            INVALID_ITERATIONS_TO_ERROR = 0x14,
            INVALID_START_CONDITION = 0x15,

            // names used by the drivers
            eMOTOR_RESULT_VALIDATED_MOVE_COMMAND_SUCCESS = SUCCESS,
            eMOTOR_RESULT_VALIDATED_MOVE_COMMAND_SUCCESS_MOVE_IN_PROGRESS = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eSuccess = SUCCESS,
            eGenericError = GENERIC_ERROR,
            eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eBusy = DEVICE_BUSY,
            eMoveAlreadyStarted = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eMotorNotInitialized = 0x30,
            eUnconnectedDriver = 0x31,
            eUnknown = 0xFF,
            eInvalidcDistance = INVALID_MOVEMENT_TARGET,
            eInvalidWindow = 0x32,
        }


        public MotorValidatedMoveData(eDevice device) : base(device) {
        }

        /// <summary>
        /// Typed with MotorLimitswitchMoveData's target enum, so 0 and 1 select the standard or
        /// inverted axis end, the same numbers that this class's eMovementTarget uses.
        /// </summary>
        [DataMember]
        public MotorLimitswitchMoveData.MotorLimitswitchMovementTarget movementTarget { get; set; }

        [DataMember]
        public float endPosition_stps { get; set; }

        [DataMember]
        public float velocity_stpsPerSec { get; set; }

        [DataMember]
        public float acceleration_stpsPerSquareSec { get; set; }

        [DataMember]
        public byte iterationsToError { get; set; }

        [DataMember]
        public eMotorValidateMoveResultCode ResultCode { get; set; }
    } //end class MotorValidatedMoveData
} //end namespace InstrumentInterface
