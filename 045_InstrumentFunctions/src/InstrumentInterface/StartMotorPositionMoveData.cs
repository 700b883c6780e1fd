#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class StartMotorPositionMoveData : DeviceData {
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
            INVALID_TARGET_POSITION = 0x14
        }


        [DataMember] private readonly MotorPositionData[] wayPoints = new MotorPositionData[5];

        public StartMotorPositionMoveData(eDevice device) : base(device) {
        }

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
