/*
 * Builds the request for an unconditional motor move of a given number of steps and reads back the
 * device's result code. FillRequest writes steps to move, velocity and acceleration as four bytes
 * each at bytes 3–14, in reversed BitConverter order, and logs them on one line. ParseResponse
 * stores response byte 3 in data.ResultCode and returns ESUCCESS whatever the code.
 */
namespace InstrumentFunctions.Command
{
    using System;
    using InstrumentInterface;

    internal sealed class StartMotorUnconditionalMoveCommand : AbstractCommand<MotorUnconditionalMoveData>
    {
        public StartMotorUnconditionalMoveCommand(MotorUnconditionalMoveData data)
            : base(Opcode.StartMotorUnconditionalMove, MessageLength.StartMotorUnconditionalMoveRequest, MessageLength.RestartDeviceRequest, data) { }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Byte 3 is cast straight to the result enum with no check, and the response must be
            // at least four bytes long.
            this.data.ResultCode = (MotorUnconditionalMoveData.eMotorUnconditionalMoveResult)bData[3];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", this.m_Source, this.data.deviceID, this.data.ResultCode));
            // Callers learn the device's verdict only from data.ResultCode, since this return
            // value never changes.
            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // Steps to move [steps]
            byte[] StepsToMove = BitConverter.GetBytes(data.stepsToMove);
            // Steps to move fill bytes 3–6. On a little-endian host element 3 is the most
            // significant byte, so the value is sent high byte first.
            request[3] = StepsToMove[3];
            request[4] = StepsToMove[2];
            request[5] = StepsToMove[1];
            request[6] = StepsToMove[0];

            // Velocity [Steps/Sec]
            byte[] Velocity_stepsPerSec = BitConverter.GetBytes(data.velocity_stpsec);
            // Velocity fills bytes 7–10 in the same reversed order.
            request[7] = Velocity_stepsPerSec[3];
            request[8] = Velocity_stepsPerSec[2];
            request[9] = Velocity_stepsPerSec[1];
            request[10] = Velocity_stepsPerSec[0];

            // Acceleration [Steps/Sec^2]
            byte[] Acceleration_stepsPerSquareSec = BitConverter.GetBytes(data.acceleration_stp_per_squareSec);
            // Acceleration fills bytes 11–14, so the buffer must hold at least 15 bytes. The log
            // line below reads all three host-order arrays back as Single values, including steps
            // to move.
            request[11] = Acceleration_stepsPerSquareSec[3];
            request[12] = Acceleration_stepsPerSquareSec[2];
            request[13] = Acceleration_stepsPerSquareSec[1];
            request[14] = Acceleration_stepsPerSquareSec[0];

            // Logging Data
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] ", this.m_Source, data.deviceID) +
                             string.Format("Steps to move = {0} | ", BitConverter.ToSingle(StepsToMove, 0)) +
                             string.Format("Velocity = {0} | ", BitConverter.ToSingle(Velocity_stepsPerSec, 0)) +
                             string.Format("Acceleration = {0}", BitConverter.ToSingle(Acceleration_stepsPerSquareSec, 0)));
        }
    }
}
