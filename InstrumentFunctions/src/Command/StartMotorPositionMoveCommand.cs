/*
 * Builds the request for a motor move along up to five waypoints and reads back the device's
 * result code. FillRequest writes the valid-waypoint count and then all five waypoint blocks, each
 * holding end position, velocity and acceleration as four bytes apiece in reversed BitConverter
 * order. Afterwards it logs the count and the waypoints, and the count decides which waypoints go
 * to the info level and which to verbose. ParseResponse stores response byte 3 in data.ResultCode
 * and always returns ESUCCESS.
 */
namespace InstrumentFunctions.Command
{
    using System;
    using InstrumentInterface;

    internal sealed class StartMotorPositionMoveCommand : AbstractCommand<StartMotorPositionMoveData>
    {
        /// <summary>
        /// The third base argument is MessageLength.RestartDeviceRequest, as in the other move
        /// commands in this folder.
        /// </summary>
        public StartMotorPositionMoveCommand(StartMotorPositionMoveData data)
            : base(Opcode.StartMotorPositionMove, MessageLength.StartMotorPositionMoveRequest, MessageLength.RestartDeviceRequest, data) { }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Byte 3 is cast straight to eMotorPositionMoveResult. Codes with no enum name are
            // kept as numbers, and the response must be at least four bytes long.
            this.data.ResultCode = (StartMotorPositionMoveData.eMotorPositionMoveResult)bData[3];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", this.m_Source, this.data.deviceID, this.data.ResultCode));
            // The device's verdict is carried only in data.ResultCode. The return value is
            // ESUCCESS for every code.
            return eRETURN_VALUES.ESUCCESS;
        }

        /// <summary>
        /// Byte 3 holds the count, followed by five 12-byte waypoint blocks. Waypoint n starts at 4
        /// + 12·(n−1), so the blocks begin at 4, 16, 28, 40 and 52, and each holds end position,
        /// velocity and acceleration in that order. All five blocks are written whatever the count
        /// says, so unused waypoints carry whatever values the data holds.
        /// </summary>
        protected override void FillRequest(byte[] request)
        {
            // Number of valid waypoints
            request[3] = data.NumberOfValidWaypoints;

            // Endposition [Steps]
            byte[] Endposition1_steps = BitConverter.GetBytes(data.WayPoint1.endPos_stp);
            // Waypoint 1 end position fills bytes 4–7. Element 3 goes first, which on a
            // little-endian host is the most significant byte.
            request[4] = Endposition1_steps[3];
            request[5] = Endposition1_steps[2];
            request[6] = Endposition1_steps[1];
            request[7] = Endposition1_steps[0];

            // Velocity [Steps/Sec]
            byte[] Velocity1_stepsPerSec = BitConverter.GetBytes(data.WayPoint1.velocity_stpsec);
            // Waypoint 1 velocity fills bytes 8–11, reversed in the same way.
            request[8] = Velocity1_stepsPerSec[3];
            request[9] = Velocity1_stepsPerSec[2];
            request[10] = Velocity1_stepsPerSec[1];
            request[11] = Velocity1_stepsPerSec[0];

            // Acceleration [Steps/Sec^2]
            byte[] Acceleration1_stepsPerSquareSec = BitConverter.GetBytes(data.WayPoint1.acceleration_stp_per_squareSec);
            // Waypoint 1 acceleration fills bytes 12–15, closing the first 12-byte block.
            request[12] = Acceleration1_stepsPerSquareSec[3];
            request[13] = Acceleration1_stepsPerSquareSec[2];
            request[14] = Acceleration1_stepsPerSquareSec[1];
            request[15] = Acceleration1_stepsPerSquareSec[0];

            // Endposition [Steps]
            byte[] Endposition2_steps = BitConverter.GetBytes(data.WayPoint2.endPos_stp);
            // Waypoint 2 starts at 4 + 12 = 16: end position at 16–19, then velocity at 20–23 and
            // acceleration at 24–27.
            request[16] = Endposition2_steps[3];
            request[17] = Endposition2_steps[2];
            request[18] = Endposition2_steps[1];
            request[19] = Endposition2_steps[0];

            // Velocity [Steps/Sec]
            byte[] Velocity2_stepsPerSec = BitConverter.GetBytes(data.WayPoint2.velocity_stpsec);
            request[20] = Velocity2_stepsPerSec[3];
            request[21] = Velocity2_stepsPerSec[2];
            request[22] = Velocity2_stepsPerSec[1];
            request[23] = Velocity2_stepsPerSec[0];

            // Acceleration [Steps/Sec^2]
            byte[] Acceleration2_stepsPerSquareSec = BitConverter.GetBytes(data.WayPoint2.acceleration_stp_per_squareSec);
            request[24] = Acceleration2_stepsPerSquareSec[3];
            request[25] = Acceleration2_stepsPerSquareSec[2];
            request[26] = Acceleration2_stepsPerSquareSec[1];
            request[27] = Acceleration2_stepsPerSquareSec[0];

            // Endposition [Steps]
            byte[] Endposition3_steps = BitConverter.GetBytes(data.WayPoint3.endPos_stp);
            // Waypoint 3 starts at 4 + 24 = 28: end position at 28–31, velocity at 32–35 and
            // acceleration at 36–39.
            request[28] = Endposition3_steps[3];
            request[29] = Endposition3_steps[2];
            request[30] = Endposition3_steps[1];
            request[31] = Endposition3_steps[0];

            // Velocity [Steps/Sec]
            byte[] Velocity3_stepsPerSec = BitConverter.GetBytes(data.WayPoint3.velocity_stpsec);
            request[32] = Velocity3_stepsPerSec[3];
            request[33] = Velocity3_stepsPerSec[2];
            request[34] = Velocity3_stepsPerSec[1];
            request[35] = Velocity3_stepsPerSec[0];

            // Acceleration [Steps/Sec^2]
            byte[] Acceleration3_stepsPerSquareSec = BitConverter.GetBytes(data.WayPoint3.acceleration_stp_per_squareSec);
            request[36] = Acceleration3_stepsPerSquareSec[3];
            request[37] = Acceleration3_stepsPerSquareSec[2];
            request[38] = Acceleration3_stepsPerSquareSec[1];
            request[39] = Acceleration3_stepsPerSquareSec[0];

            // Endposition [Steps]
            byte[] Endposition4_steps = BitConverter.GetBytes(data.WayPoint4.endPos_stp);
            // Waypoint 4 starts at 4 + 36 = 40: end position at 40–43, velocity at 44–47 and
            // acceleration at 48–51.
            request[40] = Endposition4_steps[3];
            request[41] = Endposition4_steps[2];
            request[42] = Endposition4_steps[1];
            request[43] = Endposition4_steps[0];

            // Velocity [Steps/Sec]
            byte[] Velocity4_stepsPerSec = BitConverter.GetBytes(data.WayPoint4.velocity_stpsec);
            request[44] = Velocity4_stepsPerSec[3];
            request[45] = Velocity4_stepsPerSec[2];
            request[46] = Velocity4_stepsPerSec[1];
            request[47] = Velocity4_stepsPerSec[0];

            // Acceleration [Steps/Sec^2]
            byte[] Acceleration4_stepsPerSquareSec = BitConverter.GetBytes(data.WayPoint4.acceleration_stp_per_squareSec);
            request[48] = Acceleration4_stepsPerSquareSec[3];
            request[49] = Acceleration4_stepsPerSquareSec[2];
            request[50] = Acceleration4_stepsPerSquareSec[1];
            request[51] = Acceleration4_stepsPerSquareSec[0];

            // Endposition [Steps]
            byte[] Endposition5_steps = BitConverter.GetBytes(data.WayPoint5.endPos_stp);
            // Waypoint 5 starts at 4 + 48 = 52: end position at 52–55, velocity at 56–59 and
            // acceleration at 60–63.
            request[52] = Endposition5_steps[3];
            request[53] = Endposition5_steps[2];
            request[54] = Endposition5_steps[1];
            request[55] = Endposition5_steps[0];

            // Velocity [Steps/Sec]
            byte[] Velocity5_stepsPerSec = BitConverter.GetBytes(data.WayPoint5.velocity_stpsec);
            request[56] = Velocity5_stepsPerSec[3];
            request[57] = Velocity5_stepsPerSec[2];
            request[58] = Velocity5_stepsPerSec[1];
            request[59] = Velocity5_stepsPerSec[0];

            // Acceleration [Steps/Sec^2]
            byte[] Acceleration5_stepsPerSquareSec = BitConverter.GetBytes(data.WayPoint5.acceleration_stp_per_squareSec);
            request[60] = Acceleration5_stepsPerSquareSec[3];
            request[61] = Acceleration5_stepsPerSquareSec[2];
            request[62] = Acceleration5_stepsPerSquareSec[1];
            // Index 63 is the last one written, so the request buffer must be at least 64 bytes
            // long or this throws IndexOutOfRangeException.
            request[63] = Acceleration5_stepsPerSquareSec[0];

            // Logging Data
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Number of valid Waypoints = {2}", this.m_Source, data.deviceID, data.NumberOfValidWaypoints));
            // For a count n from 1 to 5, waypoints 1 to n are logged at info level and the rest at
            // verbose level. Each line reads the unreversed host-order arrays back as Single
            // values.
            switch (data.NumberOfValidWaypoints)
            {
                // With a count of 1, only waypoint 1 is logged at info level, and waypoints 2–5 go
                // to verbose.
                case 1:
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_1 = {2} | Velocity_1 = {3} | Acceleration_1 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition1_steps, 0), BitConverter.ToSingle(Velocity1_stepsPerSec, 0), BitConverter.ToSingle(Acceleration1_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_2 = {2} | Velocity_2 = {3} | Acceleration_2 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition2_steps, 0), BitConverter.ToSingle(Velocity2_stepsPerSec, 0), BitConverter.ToSingle(Acceleration2_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_3 = {2} | Velocity_3 = {3} | Acceleration_3 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition3_steps, 0), BitConverter.ToSingle(Velocity3_stepsPerSec, 0), BitConverter.ToSingle(Acceleration3_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_4 = {2} | Velocity_4 = {3} | Acceleration_4 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition4_steps, 0), BitConverter.ToSingle(Velocity4_stepsPerSec, 0), BitConverter.ToSingle(Acceleration4_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_5 = {2} | Velocity_5 = {3} | Acceleration_5 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition5_steps, 0), BitConverter.ToSingle(Velocity5_stepsPerSec, 0), BitConverter.ToSingle(Acceleration5_stepsPerSquareSec, 0)));
                    break;
                // With a count of 2, waypoints 1–2 are logged at info level and 3–5 at verbose.
                case 2:
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_1 = {2} | Velocity_1 = {3} | Acceleration_1 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition1_steps, 0), BitConverter.ToSingle(Velocity1_stepsPerSec, 0), BitConverter.ToSingle(Acceleration1_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_2 = {2} | Velocity_2 = {3} | Acceleration_2 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition2_steps, 0), BitConverter.ToSingle(Velocity2_stepsPerSec, 0), BitConverter.ToSingle(Acceleration2_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_3 = {2} | Velocity_3 = {3} | Acceleration_3 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition3_steps, 0), BitConverter.ToSingle(Velocity3_stepsPerSec, 0), BitConverter.ToSingle(Acceleration3_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_4 = {2} | Velocity_4 = {3} | Acceleration_4 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition4_steps, 0), BitConverter.ToSingle(Velocity4_stepsPerSec, 0), BitConverter.ToSingle(Acceleration4_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_5 = {2} | Velocity_5 = {3} | Acceleration_5 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition5_steps, 0), BitConverter.ToSingle(Velocity5_stepsPerSec, 0), BitConverter.ToSingle(Acceleration5_stepsPerSquareSec, 0)));
                    break;
                // With a count of 3, waypoints 1–3 are logged at info level and 4–5 at verbose.
                case 3:
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_1 = {2} | Velocity_1 = {3} | Acceleration_1 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition1_steps, 0), BitConverter.ToSingle(Velocity1_stepsPerSec, 0), BitConverter.ToSingle(Acceleration1_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_2 = {2} | Velocity_2 = {3} | Acceleration_2 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition2_steps, 0), BitConverter.ToSingle(Velocity2_stepsPerSec, 0), BitConverter.ToSingle(Acceleration2_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_3 = {2} | Velocity_3 = {3} | Acceleration_3 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition3_steps, 0), BitConverter.ToSingle(Velocity3_stepsPerSec, 0), BitConverter.ToSingle(Acceleration3_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_4 = {2} | Velocity_4 = {3} | Acceleration_4 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition4_steps, 0), BitConverter.ToSingle(Velocity4_stepsPerSec, 0), BitConverter.ToSingle(Acceleration4_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_5 = {2} | Velocity_5 = {3} | Acceleration_5 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition5_steps, 0), BitConverter.ToSingle(Velocity5_stepsPerSec, 0), BitConverter.ToSingle(Acceleration5_stepsPerSquareSec, 0)));
                    break;
                // With a count of 4, only waypoint 5 is logged at verbose level.
                case 4:
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_1 = {2} | Velocity_1 = {3} | Acceleration_1 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition1_steps, 0), BitConverter.ToSingle(Velocity1_stepsPerSec, 0), BitConverter.ToSingle(Acceleration1_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_2 = {2} | Velocity_2 = {3} | Acceleration_2 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition2_steps, 0), BitConverter.ToSingle(Velocity2_stepsPerSec, 0), BitConverter.ToSingle(Acceleration2_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_3 = {2} | Velocity_3 = {3} | Acceleration_3 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition3_steps, 0), BitConverter.ToSingle(Velocity3_stepsPerSec, 0), BitConverter.ToSingle(Acceleration3_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_4 = {2} | Velocity_4 = {3} | Acceleration_4 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition4_steps, 0), BitConverter.ToSingle(Velocity4_stepsPerSec, 0), BitConverter.ToSingle(Acceleration4_stepsPerSquareSec, 0)));
                    m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Endposition_5 = {2} | Velocity_5 = {3} | Acceleration_5 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition5_steps, 0), BitConverter.ToSingle(Velocity5_stepsPerSec, 0), BitConverter.ToSingle(Acceleration5_stepsPerSquareSec, 0)));
                    break;
                // With a count of 5, all five waypoints are logged at info level.
                case 5:
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_1 = {2} | Velocity_1 = {3} | Acceleration_1 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition1_steps, 0), BitConverter.ToSingle(Velocity1_stepsPerSec, 0), BitConverter.ToSingle(Acceleration1_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_2 = {2} | Velocity_2 = {3} | Acceleration_2 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition2_steps, 0), BitConverter.ToSingle(Velocity2_stepsPerSec, 0), BitConverter.ToSingle(Acceleration2_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_3 = {2} | Velocity_3 = {3} | Acceleration_3 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition3_steps, 0), BitConverter.ToSingle(Velocity3_stepsPerSec, 0), BitConverter.ToSingle(Acceleration3_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_4 = {2} | Velocity_4 = {3} | Acceleration_4 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition4_steps, 0), BitConverter.ToSingle(Velocity4_stepsPerSec, 0), BitConverter.ToSingle(Acceleration4_stepsPerSquareSec, 0)));
                    m_logger.LogInfo(string.Format("{0} [{1}] [-->] Endposition_5 = {2} | Velocity_5 = {3} | Acceleration_5 = {4}", this.m_Source, data.deviceID, BitConverter.ToSingle(Endposition5_steps, 0), BitConverter.ToSingle(Velocity5_stepsPerSec, 0), BitConverter.ToSingle(Acceleration5_stepsPerSquareSec, 0)));
                    break;
                // A count of 0 or above 5 logs only this message and no waypoint values. The
                // request has already been filled with that count and all five blocks.
                default:
                    m_logger.LogInfo(string.Format("{0} [{1}] - No valid number of waypoints received", this.m_Source, data.deviceID));
                    break;
            }
        }
    }
}
