/*
 * Builds the request for a force-controlled motor move and reads back the device's one-byte
 * result. The constructor hands the opcode, the two message-length constants and the move
 * parameters to the base class. FillRequest writes the payload from byte 3 onward and logs every
 * value it sends. Each multi-byte value is copied out of BitConverter's host-order array in
 * reverse, so on a little-endian host its most significant byte lands first. ParseResponse later
 * stores response byte 3 in data.ResultCode.
 */
namespace InstrumentFunctions.Command
{
    using System;
    using InstrumentInterface;

    internal sealed class StartMotorForceMoveCommand : AbstractCommand<MotorForceMoveData>
    {
        /// <summary>
        /// The third base argument is MessageLength.RestartDeviceRequest, the same constant that
        /// every move command in this folder passes in that position.
        /// </summary>
        public StartMotorForceMoveCommand(MotorForceMoveData data)
            : base(Opcode.StartMotorForceMove, MessageLength.StartMotorForceMoveRequest, MessageLength.RestartDeviceRequest, data) { }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Response byte 3 is cast straight to the result enum with no range check, so a code
            // with no enum name is kept and logged as its plain number. The response array must
            // hold at least four bytes, or this line throws.
            this.data.ResultCode = (MotorForceMoveData.eMotorForceMoveResult)bData[3];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", this.m_Source, this.data.deviceID, this.data.ResultCode));
            // ESUCCESS is returned whatever code the device sent, so whether the move was accepted
            // is visible only through data.ResultCode.
            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // Target force [N]
            byte[] Force_N = BitConverter.GetBytes(data.targetForce_newton);
            // Only elements 1 and 0 are copied, so the force takes two bytes (3–4). On a
            // little-endian host a force of 300 (0x012C) gives request[3]=0x01 and
            // request[4]=0x2C.
            request[3] = Force_N[1];
            request[4] = Force_N[0];

            // Approach velocity [steps/sec]
            byte[] Velocity_stepsPerSec = BitConverter.GetBytes(data.approachVelocity);
            // The four-byte fields run back to back: approach velocity at 5–8, step width at 9–12,
            // control velocity at 13–16 and acceleration at 17–20, each written highest array
            // index first.
            request[5] = Velocity_stepsPerSec[3];
            request[6] = Velocity_stepsPerSec[2];
            request[7] = Velocity_stepsPerSec[1];
            request[8] = Velocity_stepsPerSec[0];

            // Force Control step width = X steps
            byte[] ForceControlStepWidth_stps = BitConverter.GetBytes(data.forceControlStepWidth_stps);
            request[9] = ForceControlStepWidth_stps[3];
            request[10] = ForceControlStepWidth_stps[2];
            request[11] = ForceControlStepWidth_stps[1];
            request[12] = ForceControlStepWidth_stps[0];

            // Force Control velocity [steps/sec]
            byte[] forceControlVelocity_stpsPerSec = BitConverter.GetBytes(data.forceControlVelocity_stpsPerSec);
            request[13] = forceControlVelocity_stpsPerSec[3];
            request[14] = forceControlVelocity_stpsPerSec[2];
            request[15] = forceControlVelocity_stpsPerSec[1];
            request[16] = forceControlVelocity_stpsPerSec[0];

            // Acceleration = Z steps/(s^2)
            byte[] Acceleration_stpsPerSquareSec = BitConverter.GetBytes(data.acceleration_stpsPerSquareSec);
            request[17] = Acceleration_stpsPerSquareSec[3];
            request[18] = Acceleration_stpsPerSquareSec[2];
            request[19] = Acceleration_stpsPerSquareSec[1];
            request[20] = Acceleration_stpsPerSquareSec[0];

            // Iterations to error
            request[21] = data.iterationsToError;

            // Hysteresis [N]
            request[22] = data.hysteresis_newton;

            // ADC0
            request[23] = data.ADC0;

            // ADC1
            request[24] = data.ADC1;

            // ADC2
            request[25] = data.ADC2;

            // ADC3
            request[26] = data.ADC3;

            // MFAV
            byte[] forceMeasurementAdjustmentValueMilliNewtonPerDigit = BitConverter.GetBytes(data.forceMeasurementAdjustmentValueMilliNewtonPerDigit);
            // Bytes 21–26 (iterations, hysteresis, ADC0–ADC3) are single bytes copied unchanged.
            // This last field ends at index 30, so the request buffer must be at least 31 bytes
            // long or these writes throw IndexOutOfRangeException.
            request[27] = forceMeasurementAdjustmentValueMilliNewtonPerDigit[3];
            request[28] = forceMeasurementAdjustmentValueMilliNewtonPerDigit[2];
            request[29] = forceMeasurementAdjustmentValueMilliNewtonPerDigit[1];
            request[30] = forceMeasurementAdjustmentValueMilliNewtonPerDigit[0];

            // Logging Data
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Target Force = {2}", this.m_Source, data.deviceID, BitConverter.ToUInt16(Force_N, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Approach velocity = {2}", this.m_Source, data.deviceID, BitConverter.ToSingle(Velocity_stepsPerSec, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Force Control step width = {2}", this.m_Source, data.deviceID, BitConverter.ToSingle(ForceControlStepWidth_stps, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Force Control Velocity = {2}", this.m_Source, data.deviceID, BitConverter.ToSingle(forceControlVelocity_stpsPerSec, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Acceleration = {2}", this.m_Source, data.deviceID, BitConverter.ToSingle(Acceleration_stpsPerSquareSec, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Iterations to error = {2}", this.m_Source, data.deviceID, data.iterationsToError));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Hysteresis = {2}", this.m_Source, data.deviceID, data.hysteresis_newton));
            // The ADC bytes are logged in hexadecimal, so a value of 26 appears as 1A.
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] ADC_0 = {2:X}", this.m_Source, data.deviceID, data.ADC0));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] ADC_1 = {2:X}", this.m_Source, data.deviceID, data.ADC1));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] ADC_2 = {2:X}", this.m_Source, data.deviceID, data.ADC2));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] ADC_3 = {2:X}", this.m_Source, data.deviceID, data.ADC3));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Force measurement adjust value = {2}", this.m_Source, data.deviceID, BitConverter.ToSingle(forceMeasurementAdjustmentValueMilliNewtonPerDigit, 0)));
        }
    }
}
