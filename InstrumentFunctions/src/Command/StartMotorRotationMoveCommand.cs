/*
 * Builds the request for a motor rotation move and reads back the device's result code.
 * FillRequest writes end position, velocity and acceleration as four bytes each at bytes 3–14, in
 * reversed BitConverter order, and logs them on one line. ParseResponse stores response byte 3 in
 * data.ResultCode and always returns ESUCCESS.
 */
namespace InstrumentFunctions.Command
{
    using System;
    using InstrumentInterface;

    internal sealed class StartMotorRotationMoveCommand : AbstractCommand<MotorRotationMoveData>
    {
        /// <summary>
        /// The request length is MessageLength.StartMotorUnconditionalMoveRequest, the same
        /// constant the unconditional move command uses. Both payloads fill bytes 3–14.
        /// </summary>
        public StartMotorRotationMoveCommand(MotorRotationMoveData data)
            : base(Opcode.StartMotorRotationMove, MessageLength.StartMotorUnconditionalMoveRequest, MessageLength.RestartDeviceRequest, data) { }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Byte 3 is cast without a range check, so undefined codes are kept as numbers, and
            // the response needs at least four bytes.
            this.data.ResultCode = (MotorRotationMoveData.eMotorRotationMoveResultCode)bData[3];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", this.m_Source, this.data.deviceID, this.data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // Endposition [steps]
            byte[] Endposition_steps = BitConverter.GetBytes(data.Endposition_stps);
            // Each wire byte comes from a fresh GetBytes call on the same field, while the local
            // array is used only for logging. The end position fills bytes 3–6, highest array
            // index first.
            request[3] = BitConverter.GetBytes(data.Endposition_stps)[3];
            request[4] = BitConverter.GetBytes(data.Endposition_stps)[2];
            request[5] = BitConverter.GetBytes(data.Endposition_stps)[1];
            request[6] = BitConverter.GetBytes(data.Endposition_stps)[0];

            // Velocity [Steps/Sec]
            byte[] Velocity_stepsPerSec = BitConverter.GetBytes(data.Velocity_stpsPerSec);
            // Velocity fills bytes 7–10 in the same reversed order.
            request[7] = BitConverter.GetBytes(data.Velocity_stpsPerSec)[3];
            request[8] = BitConverter.GetBytes(data.Velocity_stpsPerSec)[2];
            request[9] = BitConverter.GetBytes(data.Velocity_stpsPerSec)[1];
            request[10] = BitConverter.GetBytes(data.Velocity_stpsPerSec)[0];

            // Acceleration [Steps/Sec^2]
            byte[] Acceleration_stepsPerSquareSec = BitConverter.GetBytes(data.Acceleration_stpsPerSquareSec);
            // Acceleration fills bytes 11–14. Index 14 is the last one written, so the request
            // buffer must hold at least 15 bytes.
            request[11] = BitConverter.GetBytes(data.Acceleration_stpsPerSquareSec)[3];
            request[12] = BitConverter.GetBytes(data.Acceleration_stpsPerSquareSec)[2];
            request[13] = BitConverter.GetBytes(data.Acceleration_stpsPerSquareSec)[1];
            request[14] = BitConverter.GetBytes(data.Acceleration_stpsPerSquareSec)[0];

            // Logging Data
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] ", this.m_Source, data.deviceID) +
                             string.Format("Endposition = {0} | ", BitConverter.ToSingle(Endposition_steps, 0)) +
                             string.Format("Velocity = {0} | ", BitConverter.ToSingle(Velocity_stepsPerSec, 0)) +
                             string.Format("Acceleration = {0}", BitConverter.ToSingle(Acceleration_stepsPerSquareSec, 0)));
        }
    }
}
