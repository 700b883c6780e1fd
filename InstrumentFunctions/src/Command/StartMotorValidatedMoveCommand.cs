/*
 * Builds the validated motor move request and decodes the reply's one-byte result into the
 * command's own result enum. FillRequest lays out 14 payload bytes from RequestOffset.Start: a
 * one-byte movement target, then end position, velocity and acceleration at four bytes each, then
 * a one-byte iterations-to-error count. The base gets request length 17 and response length 4 from
 * MessageLength, and ParseResponse returns ESUCCESS whatever result the device reports.
 */
using InstrumentInterface;
using System;

namespace InstrumentFunctions.Command {
    internal sealed class StartMotorValidatedMoveCommand : AbstractCommand<MotorValidatedMoveData> {
        //*******************************************************************
        public StartMotorValidatedMoveCommand(MotorValidatedMoveData data)
            : base(Opcode.StartMotorValidatedMove,
            MessageLength.StartMotorValidatedMoveRequest,
            MessageLength.RestartDeviceRequest, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            data.ResultCode = (MotorValidatedMoveData.eMotorValidateMoveResultCode)bData[ResponseOffset.Result];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", m_ControllerLibName, data.deviceID, data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
        protected override void FillRequest(byte[] request) {
            // movementTarget is sent as a single byte at Start. In the default unchecked context,
            // only its low eight bits survive the cast.
            request[RequestOffset.Start] = (byte)data.movementTarget;
            byte[] ba_endPosition = BitConverter.GetBytes(data.endPosition_stps);
            // Each byte calls GetBytes afresh and takes index 3, 2, 1 and 0 in turn, which
            // reverses host order so a little-endian host sends the most significant byte first.
            // ba_endPosition holds the same bytes and is used only for the log line.
            request[RequestOffset.Start + 1] = BitConverter.GetBytes(data.endPosition_stps)[3];
            request[RequestOffset.Start + 2] = BitConverter.GetBytes(data.endPosition_stps)[2];
            request[RequestOffset.Start + 3] = BitConverter.GetBytes(data.endPosition_stps)[1];
            request[RequestOffset.Start + 4] = BitConverter.GetBytes(data.endPosition_stps)[0];
            byte[] ba_velocity = BitConverter.GetBytes(data.velocity_stpsPerSec);
            request[RequestOffset.Start + 5] = BitConverter.GetBytes(data.velocity_stpsPerSec)[3];
            request[RequestOffset.Start + 6] = BitConverter.GetBytes(data.velocity_stpsPerSec)[2];
            request[RequestOffset.Start + 7] = BitConverter.GetBytes(data.velocity_stpsPerSec)[1];
            request[RequestOffset.Start + 8] = BitConverter.GetBytes(data.velocity_stpsPerSec)[0];
            byte[] ba_acceleration = BitConverter.GetBytes(data.acceleration_stpsPerSquareSec);
            request[RequestOffset.Start + 9] = BitConverter.GetBytes(data.acceleration_stpsPerSquareSec)[3];
            request[RequestOffset.Start + 10] = BitConverter.GetBytes(data.acceleration_stpsPerSquareSec)[2];
            request[RequestOffset.Start + 11] = BitConverter.GetBytes(data.acceleration_stpsPerSquareSec)[1];
            request[RequestOffset.Start + 12] = BitConverter.GetBytes(data.acceleration_stpsPerSquareSec)[0];
            // iterationsToError is written as one byte at Start+13, the last payload byte.
            request[RequestOffset.Start + 13] = data.iterationsToError;
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Movement target = {2}", m_ControllerLibName, data.deviceID, data.movementTarget));
            // Position, velocity and acceleration are logged by reading their host-order bytes
            // back as single-precision floats, joined on one line with | separators.
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] ", m_ControllerLibName, data.deviceID)
                + string.Format("Endposition = {0} | ", BitConverter.ToSingle(ba_endPosition, 0))
                + string.Format("Velocity = {0} | ", BitConverter.ToSingle(ba_velocity, 0))
                + string.Format("Acceleration = {0}", BitConverter.ToSingle(ba_acceleration, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Iterations to Error = {2}", m_ControllerLibName, data.deviceID, data.iterationsToError));
        }
        //*******************************************************************
    }
}
