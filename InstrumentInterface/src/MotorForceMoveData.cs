/*
 * Data-contract record for a force-controlled motor move. The request side holds a target force
 * and a hysteresis force in newtons, approach and control velocities, a step width, an
 * acceleration, an iteration limit, four ADC register bytes and a force-per-digit adjustment
 * factor; the response side is a byte result code. The nested enum gives many codes both a
 * protocol name and one or more driver names. The constructor passes its eDevice to the DeviceData
 * base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class MotorForceMoveData : DeviceData {
        /// <summary>
        /// Codes 0x00–0x04 match the common codes, 0x10–0x20 are specific to this command, and
        /// 0x30–0x36 plus 0xFF exist only under driver names. Aliases share a value, so one switch
        /// cannot list two names of the same value as separate case labels.
        /// </summary>
        public enum eMotorForceMoveResult : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS = 0x10,
            INVALID_VELOCITY = 0x11,
            INVALID_ACCELERATION = 0x12,
            INVALID_TARGET_FORCE = 0x13,
            INVALID_FORCE_CONTROL_STEP_WIDTH = 0x14,
            INVALID_HYSTERESIS = 0x15,
            INVALID_ITERATIONS_TO_ERROR = 0x16,
            INVALID_APPROACH_VELOCITY = 0x17,
            INVALID_START_CONDITION = 0x18,
            INVALID_FORCE_ADJUSTMENT_VALUE = 0x19,
            INVALID_ADC_REGISTER_VALUE = 0x20,

            // names used by the drivers
            eMOTOR_FORCE_MOVE_COMMAND_ERROR_SUCCESS = SUCCESS,
            eMOTOR_FORCE_MOVE_COMMAND_ERROR_MOVE_IN_PROGRESS = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eSuccess = SUCCESS,
            eGenericError = GENERIC_ERROR,
            eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eBusy = DEVICE_BUSY,
            eMoveAlreadyStarted = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eMotorNotInitialized = 0x30,
            eUnconnectedDriver = 0x31,
            eUnknown = 0xFF,
            eInvalidStepRate = INVALID_VELOCITY,
            eInvalidAcceleration = INVALID_ACCELERATION,
            eInvalidTotalSteps = 0x32,
            eInvalidDirection = 0x33,
            eEncoderNoPositionerMove = 0x34,
            eEncoderTimeOut = 0x35,
            eEncoderNoChange = 0x36,
        }


        public MotorForceMoveData(eDevice device) : base(device) {
        }

        [DataMember]
        public ushort targetForce_newton { get; set; }

        [DataMember]
        public float approachVelocity { get; set; }

        [DataMember]
        public float forceControlStepWidth_stps { get; set; }

        [DataMember]
        public float forceControlVelocity_stpsPerSec { get; set; }

        [DataMember]
        public float acceleration_stpsPerSquareSec { get; set; }

        [DataMember]
        public byte iterationsToError { get; set; }

        [DataMember]
        public byte hysteresis_newton { get; set; }

        /// <summary>
        /// ADC0 to ADC3 are four separate byte members, each serialized under its own name.
        /// </summary>
        [DataMember]
        public byte ADC0 { get; set; }

        [DataMember]
        public byte ADC1 {
            get;
            set;
        }

        [DataMember]
        public byte ADC2 {
            get;
            set;
        }

        [DataMember]
        public byte ADC3 {
            get;
            set;
        }

        [DataMember]
        public float forceMeasurementAdjustmentValueMilliNewtonPerDigit { get; set; }

        [DataMember]
        public eMotorForceMoveResult ResultCode { get; set; }
    } //end class MotorForceMoveData
} //end namespace InstrumentInterface
