/*
 * Data-contract record for configuring a motor. The request holds lower and upper step limits,
 * travel and hold currents in amperes, a flag byte, microsteps per step, a home offset, lower and
 * upper velocity thresholds and a signed stallguard threshold, and the reply holds a byte result
 * code. The constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System;
using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class SetMotorConfigurationData : DeviceData {
        /// <summary>
        /// Flags combine with bitwise OR; for example, MOTOR_DIRECTION_INVERT | STALLGUARD_ENABLED
        /// is 0x01 | 0x10 = 0x11, and every combination fits the byte backing type because all five
        /// bits lie below 0x20.
        /// </summary>
        [Flags]
        public enum eMotorFlags : byte {
            MOTOR_DIRECTION_INVERT = 0x01,
            HOME_FLAG_RISING_EDGE = 0x02,
            HOME_DIRECTION_MOVE_POSITIVE_IF_FLAG_CANNOT_BE_SEEN = 0x04,
            STALLGUARD_FILTER_ON = 0x08,
            STALLGUARD_ENABLED = 0x10,
        } //end enum

        /// <summary>
        /// Codes 0x10–0x17 are specific to configuration; eRESULT_CODE_SUCCESS and eSuccess both
        /// alias SUCCESS, and 0x30 and 0xFF exist only under driver names.
        /// </summary>
        public enum eMotorConfigResultCode : byte {
            SUCCESS = 0x00,
            GENERIC_ERROR = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            INVALID_LIMITS = 0x10,
            INVALID_TRAVEL_CURRENT = 0x11,
            INVALID_HOLD_CURRENT = 0x12,
            INVALID_MICROSTEPS = 0x13,
            INVALID_HOME_OFFSET = 0x14,
            MOTOR_DRIVER_INCOMPATIBLE_WITH_FIRMWARE = 0x15,
            MOTOR_DRIVER_COMMUNICATION_ERROR = 0x16,
            INVALID_STALLGUARD_PARAMETER = 0x17,

            // names used by the drivers
            eRESULT_CODE_SUCCESS = SUCCESS,
            eSuccess = SUCCESS,
            eGenericError = GENERIC_ERROR,
            eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eBusy = DEVICE_BUSY,
            eInvalidLimits = INVALID_LIMITS,
            eInvalidTravelCurrent = INVALID_TRAVEL_CURRENT,
            eInvalidHoldCurrent = INVALID_HOLD_CURRENT,
            eInvalidMicroStep = INVALID_MICROSTEPS,
            eInvalidHomeOffset = INVALID_HOME_OFFSET,
            eIncompatibleMotorFwVersion = MOTOR_DRIVER_INCOMPATIBLE_WITH_FIRMWARE,
            eDriverCommError = MOTOR_DRIVER_COMMUNICATION_ERROR,
            eInvalidStallGuardParameter = INVALID_STALLGUARD_PARAMETER,
            eMotorNotInitialized = 0x30,
            eUnknown = 0xFF,
        } //end enum


        public SetMotorConfigurationData(eDevice device) : base(device) {
        }

        /// <summary>
        /// The limits, the home offset and the velocity thresholds are shorts, so each lies between
        /// -32768 and 32767.
        /// </summary>
        [DataMember]
        public short lowerMotLimit_stp { get; set; }

        [DataMember]
        public short upperMotLimit_stp { get; set; }

        [DataMember]
        public float travelCurrent_A { get; set; }

        [DataMember]
        public float holdCurrent_A { get; set; }

        [DataMember]
        public eMotorFlags motorFlags { get; set; }

        [DataMember]
        public byte microStepPerStep { get; set; }

        [DataMember]
        public short homeOffset_stp { get; set; }

        [DataMember]
        public short lowerVelocityThrs_stpsec { get; set; }

        [DataMember]
        public short upperVelocityThrs_stpsec { get; set; }

        /// <summary>
        /// sgThrs is signed and ranges from -128 to 127.
        /// </summary>
        [DataMember]
        public sbyte sgThrs { get; set; }

        [DataMember]
        public eMotorConfigResultCode ResultCode { get; set; }
    } //end class SetMotorConfigurationData
} //end namespace InstrumentInterface
