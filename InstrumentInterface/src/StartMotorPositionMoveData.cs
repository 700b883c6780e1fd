/*
 * Data-contract record for starting a motor position move through up to five waypoints. A private
 * fixed array of five MotorPositionData entries is the serialized member, and WayPoint1 to
 * WayPoint5 are unserialized accessors onto its slots 0 to 4. NumberOfValidWaypoints tells how
 * many entries are meant to be used, and the reply is a byte result code. The constructor passes
 * its eDevice to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class StartMotorPositionMoveData : DeviceData {
        /// <summary>
        /// The generic failure here is named ERROR_GENERIC, not GENERIC_ERROR; 0x13 and 0x14 are
        /// the waypoint-count and target-position errors, and 0x30, 0x31 and 0xFF exist only as
        /// driver names.
        /// </summary>
        public enum eMotorPositionMoveResult : byte {
            SUCCESS = 0x00,
            ERROR_GENERIC = 0x01,
            INVALID_COMMAND_FOR_DEVICE = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
            DEVICE_BUSY = 0x04,
            OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS = 0x10,
            INVALID_VELOCITY = 0x11,
            INVALID_ACCELERATION = 0x12,
            INVALID_NUMBER_OF_WAYPOINTS = 0x13,
            INVALID_TARGET_POSITION = 0x14,

            // names used by the drivers
            ePOSITION_MOVE_COMMAND_ERROR_SUCCESS = SUCCESS,
            ePOSITION_MOVE_COMMAND_ERROR_MOVE_IN_PROGRESS = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eSuccess = SUCCESS,
            eGenericError = ERROR_GENERIC,
            eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
            eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            eBusy = DEVICE_BUSY,
            eMoveAlreadyStarted = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            eMotorNotInitialized = 0x30,
            eUnconnectedDriver = 0x31,
            eUnknown = 0xFF,
            eInvalidNoOfWayPoints = INVALID_NUMBER_OF_WAYPOINTS,
            eInvalidTargetPosition = INVALID_TARGET_POSITION,
        }


        /// <summary>
        /// Because the field is readonly, the five-slot array itself is never replaced, and only
        /// its elements change through the WayPointN setters; an index above 4 would throw.
        /// </summary>
        [DataMember] private readonly MotorPositionData[] wayPoints = new MotorPositionData[5];

        public StartMotorPositionMoveData(eDevice device) : base(device) {
        }

        /// <summary>
        /// Nothing in this class ties this count to the filled slots; for example, a value of 2 is
        /// consistent only when WayPoint1 and WayPoint2 are the ones set.
        /// </summary>
        [DataMember]
        public byte NumberOfValidWaypoints { get; set; }

        public MotorPositionData
            WayPoint1 {
            get {
                return wayPoints[0];
            }
            set {
                wayPoints[0] = value;
            }
        }

        public MotorPositionData
            WayPoint2 {
            get {
                return wayPoints[1];
            }
            set {
                wayPoints[1] = value;
            }
        }

        public MotorPositionData
            WayPoint3 {
            get {
                return wayPoints[2];
            }
            set {
                wayPoints[2] = value;
            }
        }

        public MotorPositionData
            WayPoint4 {
            get {
                return wayPoints[3];
            }
            set {
                wayPoints[3] = value;
            }
        }

        public MotorPositionData
            WayPoint5 {
            get {
                return wayPoints[4];
            }
            set {
                wayPoints[4] = value;
            }
        }

        [DataMember]
        public eMotorPositionMoveResult ResultCode { get; set; }
    } //end class StartMotorPositionMoveData
} //end namespace InstrumentInterface
