#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotorLimitswitchMoveData : DeviceData {
        public enum MotorLimitswitchMovementTarget : byte {
            LIMIT_SWITCH_AT_END_OF_STANDARD_DIRECTION_OF_THE_AXIS = 0x00,
            LIMIT_SWITCH_AT_END_OF_INVERTED_DIRECTION_OF_THE_AXIS = 0x01,
        }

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
