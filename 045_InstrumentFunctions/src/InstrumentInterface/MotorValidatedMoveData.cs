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
        }


        public MotorValidatedMoveData(eDevice device) : base(device) {
        }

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
