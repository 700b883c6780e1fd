/*
 * Sends a target temperature and a ramp rate as two 32-bit values, at bytes 3 to 6 and 7 to 10,
 * each in reverse of BitConverter's byte order. It stores the one-byte temperature result from
 * reply byte 3 on the shared data object.
 */
using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class SetCyclerTemperatureCommand : AbstractCommand<CyclerTemperatureData>
    {
        public SetCyclerTemperatureCommand(CyclerTemperatureData data) :
            base(Opcode.SetCyclerTemperature, MessageLength.SetCyclerTemperatureRequest, MessageLength.RestartDeviceRequest, data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (CyclerTemperatureData.eCyclerTemperatureResult)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID, data.ResultCode));

            return eRETURN_VALUES.ESUCCESS;
        }

        protected override void FillRequest(byte[] request)
        {
            // On a little-endian host the reversal puts the most significant byte first; for
            // example, 95.0f, which GetBytes returns as 00 00 BE 42, is sent as 42 BE 00 00. The
            // ramp rate follows directly after it in the same way.
            byte[] temp_deg = BitConverter.GetBytes(data.temperature_degrees);
            request[3] = temp_deg[3];  // fEnvTemp0x
            request[4] = temp_deg[2];  // fEnvTemp0x
            request[5] = temp_deg[1];  // fEnvTemp0x
            request[6] = temp_deg[0];  // fEnvTemp0x

            byte[] ramp_deg = BitConverter.GetBytes(data.rampRate_degreesPerSec);
            request[7] = ramp_deg[3];   // fRampRate0x
            request[8] = ramp_deg[2];   // fRampRate0x
            request[9] = ramp_deg[1];   // fRampRate0x
            request[10] = ramp_deg[0];   // fRampRate0x

            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Temperature = {2}", "IF_Lib", data.deviceID, BitConverter.ToSingle(temp_deg, 0)));
            m_logger.LogInfo(string.Format("{0} [{1}] [-->] Ramp rate = {2}", "IF_Lib", data.deviceID, BitConverter.ToSingle(ramp_deg, 0)));
        }
    }
}
