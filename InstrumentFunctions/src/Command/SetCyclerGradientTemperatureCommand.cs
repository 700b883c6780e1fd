/*
 * Builds the set-gradient-temperature request from seven values on the shared data object: six
 * zone temperatures (L0–L2, R0–R2) followed by a ramp rate. It also decodes the one-byte result of
 * the reply. FillRequest writes the 28 payload bytes from RequestOffset.Start and logs each value.
 * ParseResponse stores the reply's result code as the command's own result enum and returns
 * ESUCCESS whatever that code is. The base gets request length 31 and response length 4 from
 * MessageLength.
 */
using InstrumentInterface;
using System;

namespace InstrumentFunctions.Command {
    internal sealed class SetCyclerGradientTemperatureCommand : AbstractCommand<CyclerGradientTemperatureData> {
        //*******************************************************************
        public SetCyclerGradientTemperatureCommand(CyclerGradientTemperatureData data)
            : base(Opcode.SetCyclerGradientTemperature,
            MessageLength.StartMotorForceMoveRequest,
            MessageLength.RestartDeviceRequest, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            // The result byte is cast straight to eCyclerGradientTemperatureResult. A byte with no
            // matching member still casts, and is logged as its plain number.
            data.ResultCode = (CyclerGradientTemperatureData.eCyclerGradientTemperatureResult)bData[ResponseOffset.Result];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", m_ControllerLibName, data.deviceID, data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
        protected override void FillRequest(byte[] request) {
            // BitConverter.GetBytes returns bytes in host order, and writing index 3 first
            // reverses them, so on a little-endian host each value goes out most significant byte
            // first. For example, a float 1.0 (0x3F800000) gives 00 00 80 3F from GetBytes, and
            // the request receives 3F 80 00 00.
            byte[] ba_temperatureForZoneL0 = BitConverter.GetBytes(data.temperatureForZoneL0_degrees);
            request[RequestOffset.Start] = ba_temperatureForZoneL0[3];
            request[RequestOffset.Start + 1] = ba_temperatureForZoneL0[2];
            request[RequestOffset.Start + 2] = ba_temperatureForZoneL0[1];
            request[RequestOffset.Start + 3] = ba_temperatureForZoneL0[0];
            // Each following value takes the next four bytes, so zone L1 fills Start+4 to 7 and
            // the pattern continues in steps of 4. The order L0, L1, L2, R0, R1, R2, ramp rate
            // fixes where each value lands.
            byte[] ba_temperatureForZoneL1 = BitConverter.GetBytes(data.temperatureForZoneL1_degrees);
            request[RequestOffset.Start + 4] = ba_temperatureForZoneL1[3];
            request[RequestOffset.Start + 5] = ba_temperatureForZoneL1[2];
            request[RequestOffset.Start + 6] = ba_temperatureForZoneL1[1];
            request[RequestOffset.Start + 7] = ba_temperatureForZoneL1[0];
            byte[] ba_temperatureForZoneL2 = BitConverter.GetBytes(data.temperatureForZoneL2_degrees);
            request[RequestOffset.Start + 8] = ba_temperatureForZoneL2[3];
            request[RequestOffset.Start + 9] = ba_temperatureForZoneL2[2];
            request[RequestOffset.Start + 10] = ba_temperatureForZoneL2[1];
            request[RequestOffset.Start + 11] = ba_temperatureForZoneL2[0];
            byte[] ba_temperatureForZoneR0 = BitConverter.GetBytes(data.temperatureForZoneR0_degrees);
            request[RequestOffset.Start + 12] = ba_temperatureForZoneR0[3];
            request[RequestOffset.Start + 13] = ba_temperatureForZoneR0[2];
            request[RequestOffset.Start + 14] = ba_temperatureForZoneR0[1];
            request[RequestOffset.Start + 15] = ba_temperatureForZoneR0[0];
            byte[] ba_temperatureForZoneR1 = BitConverter.GetBytes(data.temperatureForZoneR1_degrees);
            request[RequestOffset.Start + 16] = ba_temperatureForZoneR1[3];
            request[RequestOffset.Start + 17] = ba_temperatureForZoneR1[2];
            request[RequestOffset.Start + 18] = ba_temperatureForZoneR1[1];
            request[RequestOffset.Start + 19] = ba_temperatureForZoneR1[0];
            byte[] ba_temperatureForZoneR2 = BitConverter.GetBytes(data.temperatureForZoneR2_degrees);
            request[RequestOffset.Start + 20] = ba_temperatureForZoneR2[3];
            request[RequestOffset.Start + 21] = ba_temperatureForZoneR2[2];
            request[RequestOffset.Start + 22] = ba_temperatureForZoneR2[1];
            request[RequestOffset.Start + 23] = ba_temperatureForZoneR2[0];
            // The ramp rate is last, at Start+24 to 27, so the payload ends at Start+27.
            byte[] ba_rampRate = BitConverter.GetBytes(data.rampRate_degreesPerSec);
            request[RequestOffset.Start + 24] = ba_rampRate[3];
            request[RequestOffset.Start + 25] = ba_rampRate[2];
            request[RequestOffset.Start + 26] = ba_rampRate[1];
            request[RequestOffset.Start + 27] = ba_rampRate[0];
            // The logged numbers are read back from the host-order byte arrays, not from the data
            // fields. Each one shows the first four bytes of its field's GetBytes result as a
            // single-precision float.
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Temperature for Zone L0 = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToSingle(ba_temperatureForZoneL0, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Temperature for Zone L1 = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToSingle(ba_temperatureForZoneL1, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Temperature for Zone L2 = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToSingle(ba_temperatureForZoneL2, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Temperature for Zone R0 = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToSingle(ba_temperatureForZoneR0, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Temperature for Zone R1 = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToSingle(ba_temperatureForZoneR1, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Temperature for Zone R2 = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToSingle(ba_temperatureForZoneR2, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Ramp rate = {2}", m_ControllerLibName, data.deviceID, BitConverter.ToSingle(ba_rampRate, 0)));
        }
        //*******************************************************************
    }
}
