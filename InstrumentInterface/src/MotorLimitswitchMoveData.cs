/*
 * Data-contract record for moving a motor until it reaches a limit switch. The request holds which
 * end of the axis to target, a velocity and an acceleration, and the reply holds a byte result
 * code. MotorValidatedMoveData types its movementTarget with the enum declared here, so changing
 * its values affects both commands. The constructor passes its eDevice to the DeviceData base
 * constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotorLimitswitchMoveData : DeviceData {
        /// <summary>
        /// Byte values 0 and 1 select the end of the standard or the inverted direction; the two
        /// driver names are aliases of those same values.
        /// </summary>
        public enum MotorLimitswitchMovementTarget : byte {
            LIMIT_SWITCH_AT_END_OF_STANDARD_DIRECTION_OF_THE_AXIS = 0x00,
            LIMIT_SWITCH_AT_END_OF_INVERTED_DIRECTION_OF_THE_AXIS = 0x01,

            // names used by the drivers
            eMOTOR_LIMITSWITCH_MOVEMENTTARGET_STANDARD_AXIS = LIMIT_SWITCH_AT_END_OF_STANDARD_DIRECTION_OF_THE_AXIS,
            eMOTOR_LIMITSWITCH_MOVEMENTTARGET_INVERT_AXIS = LIMIT_SWITCH_AT_END_OF_INVERTED_DIRECTION_OF_THE_AXIS,
        }

        /// <summary>
        /// Codes 0x10–0x14 are specific to this command; 0x30, 0x31 and 0xFF have only driver
        /// names, and eInvalidMoveRange is another name for INVALID_MOVEMENT_TARGET.
        /// </summary>
        public enum eMotorLimitsMoveResult : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS = 0x10,
            INVALID_VELOCITY = 0x11,
            INVALID_ACCELERATION = 0x12,
            INVALID_MOVEMENT_TARGET = 0x13,
            INVALID_START_CONDITION = 0x14,

            // names used by the drivers
            eMOTOR_LIMITSWITCH_MOVE_COMMAND_ERROR_SUCCESS = SUCCESS,
            eMOTOR_LIMITSWITCH_MOVE_COMMAND_ERROR_MOVE_IN_PROGRESS = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eSuccess = SUCCESS,
            eGenericError = GENERIC_ERROR,
            eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eBusy = DEVICE_BUSY,
            eMoveAlreadyStarted = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eMotorNotInitialized = 0x30,
            eUnconnectedDriver = 0x31,
            eUnknown = 0xFF,
            eInvalidMoveRange = INVALID_MOVEMENT_TARGET,
        }

        public MotorLimitswitchMoveData(eDevice device) : base(device) {
        }

        [DataMember]
        public MotorLimitswitchMovementTarget movementTarget { get; set; }

        [DataMember]
        public float velocity_stpsec { get; set; }

        [DataMember]
        public float acceleration_stp_per_squareSec { get; set; }

        [DataMember]
        public eMotorLimitsMoveResult ResultCode { get; set; }
    } //end class MotorLimitswitchMoveData
} //end namespace InstrumentInterface
