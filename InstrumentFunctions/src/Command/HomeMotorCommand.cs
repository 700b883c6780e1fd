/*
 * Builds a homing request from four 32-bit values and reads back a one-byte homing result.
 * FillRequest writes the velocity, a reserved word, the acceleration and the homing current into
 * bytes 3 to 18 in that order, each in reverse of BitConverter's byte order. ParseResponse stores
 * the result code from reply byte 3 on the shared data object.
 */
using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class HomeMotorCommand : AbstractCommand<HomeMotorData>
    {
        public HomeMotorCommand(HomeMotorData data) :
            base(Opcode.HomeMotor, MessageLength.HomeMotorRequest, MessageLength.RestartDeviceRequest, data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (eMotorHomeResult)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }

        /// <summary>
        /// Each value takes four bytes. On a little-endian host GetBytes returns the least
        /// significant byte first, so copying indices 3, 2, 1 and 0 sends it most significant
        /// first. For 1.0f, GetBytes gives 00 00 80 3F, and bytes 3 to 6 become 3F 80 00 00.
        /// </summary>
        protected override void FillRequest(byte[] request)
        {
            // velocity_stpsec
            byte[] velocity = BitConverter.GetBytes(data.velocity_stpsec);
            request[3] = velocity[3];
            request[4] = velocity[2];
            request[5] = velocity[1];
            request[6] = velocity[0];

            // reserved
            byte[] rfu = BitConverter.GetBytes(data.rfu);
            request[7] = rfu[3];
            request[8] = rfu[2];
            request[9] = rfu[1];
            request[10] = rfu[0];

            // acceleration_stp_per_squareSec
            byte[] acceleration = BitConverter.GetBytes(data.acceleration_stp_per_squareSec);
            request[11] = acceleration[3];
            request[12] = acceleration[2];
            request[13] = acceleration[1];
            request[14] = acceleration[0];

            // homing_current_A
            byte[] homing_current = BitConverter.GetBytes(data.homing_current_A);
            request[15] = homing_current[3];
            request[16] = homing_current[2];
            request[17] = homing_current[1];
            request[18] = homing_current[0];

            // The log lines read the unreversed GetBytes arrays back with ToSingle, so they show
            // each value in host order, not the bytes placed in the request.
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Velocity = {2}", "IF_Lib", data.deviceID, BitConverter.ToSingle(velocity, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] RFU = {2}", "IF_Lib", data.deviceID, BitConverter.ToSingle(rfu, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Acceleration = {2}", "IF_Lib", data.deviceID, BitConverter.ToSingle(acceleration, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Homing Current [A] = {2}", "IF_Lib", data.deviceID, BitConverter.ToSingle(homing_current, 0)));
        }
    }
}
