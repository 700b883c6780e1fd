/*
 * Builds the request for a motor move toward a limit switch and reads back the device's result
 * code. FillRequest writes a one-byte movement target followed by velocity and acceleration as
 * four bytes each, in reversed BitConverter order, and then logs them on a single line.
 * ParseResponse stores response byte 3 in data.ResultCode and always reports ESUCCESS.
 */
namespace InstrumentFunctions.Command
{
    using System;
    using InstrumentInterface;

    internal sealed class StartMotorLimitswitchMoveCommand : AbstractCommand<MotorLimitswitchMoveData>
    {
        public StartMotorLimitswitchMoveCommand(MotorLimitswitchMoveData data)
            : base(Opcode.StartMotorLimitswitchMove, MessageLength.StartMotorLimitswitchMoveRequest, MessageLength.RestartDeviceRequest, data) { }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Response byte 3 is cast without a range check, and the response needs at least four
            // bytes.
            this.data.ResultCode = (MotorLimitswitchMoveData.eMotorLimitsMoveResult)bData[3];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", this.m_Source, this.data.deviceID, this.data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // Movement Target
            request[3] = (byte)data.movementTarget;

            // Velocity 
            byte[] Velocity_stepsPerSec = BitConverter.GetBytes(data.velocity_stpsec);
            // Each wire byte comes from its own GetBytes call on the same field. The local array
            // above is used only for the log line. Velocity fills bytes 4–7, highest array index
            // first.
            request[4] = BitConverter.GetBytes(data.velocity_stpsec)[3];
            request[5] = BitConverter.GetBytes(data.velocity_stpsec)[2];
            request[6] = BitConverter.GetBytes(data.velocity_stpsec)[1];
            request[7] = BitConverter.GetBytes(data.velocity_stpsec)[0];

            // Acceleration
            byte[] Acceleration_stepsPerSquareSec = BitConverter.GetBytes(data.acceleration_stp_per_squareSec);
            // Acceleration fills bytes 8–11. Index 11 is the last one written, so the request
            // buffer must hold at least 12 bytes.
            request[8] = BitConverter.GetBytes(data.acceleration_stp_per_squareSec)[3];
            request[9] = BitConverter.GetBytes(data.acceleration_stp_per_squareSec)[2];
            request[10] = BitConverter.GetBytes(data.acceleration_stp_per_squareSec)[1];
            request[11] = BitConverter.GetBytes(data.acceleration_stp_per_squareSec)[0];

            // Logging Data
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] ", this.m_Source, data.deviceID) +
                             string.Format("Movement target = {0} | ", data.movementTarget) +
                             string.Format("Velocity = {0} | ", BitConverter.ToSingle(Velocity_stepsPerSec, 0)) +
                             string.Format("Acceleration = {0}", BitConverter.ToSingle(Acceleration_stepsPerSquareSec, 0)));
        }
    }
}
