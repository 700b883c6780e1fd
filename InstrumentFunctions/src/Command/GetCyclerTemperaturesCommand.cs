/*
 * Decodes the cycler temperature reply into six Peltier zone temperatures plus ambient and
 * heatsink readings, then stores them on the shared data object and logs them. The base receives
 * request length 3 and response length 36, both from MessageLength. The payload used here is 32
 * bytes: eight 4-byte values in a row from ResponseOffset.Data, each turned into a number by
 * Helper.FloatConversion from its bytes in received order. The result code is stored but does not
 * change the ESUCCESS return.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command {
    internal sealed class GetCyclerTemperaturesCommand : AbstractCommand<GetCyclerTemperaturesData> {
        //*******************************************************************
        public GetCyclerTemperaturesCommand(GetCyclerTemperaturesData data)
            : base(Opcode.GetCyclerTemperatures,
            MessageLength.GetVersionRequest,
            MessageLength.GetCyclerInformationResponse, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            data.ResultCode = (eResultCode)bData[ResponseOffset.Result];
            // Zone n reads bytes Data + 4 × (n − 1) through Data + 4 × (n − 1) + 3, so zone 6 ends
            // at Data+23 and the two non-zone readings follow directly.
            data.PeltierZone1Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data], bData[ResponseOffset.Data + 1], bData[ResponseOffset.Data + 2], bData[ResponseOffset.Data + 3] });
            data.PeltierZone2Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 4], bData[ResponseOffset.Data + 5], bData[ResponseOffset.Data + 6], bData[ResponseOffset.Data + 7] });
            data.PeltierZone3Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 8], bData[ResponseOffset.Data + 9], bData[ResponseOffset.Data + 10], bData[ResponseOffset.Data + 11] });
            data.PeltierZone4Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 12], bData[ResponseOffset.Data + 13], bData[ResponseOffset.Data + 14], bData[ResponseOffset.Data + 15] });
            data.PeltierZone5Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 16], bData[ResponseOffset.Data + 17], bData[ResponseOffset.Data + 18], bData[ResponseOffset.Data + 19] });
            data.PeltierZone6Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 20], bData[ResponseOffset.Data + 21], bData[ResponseOffset.Data + 22], bData[ResponseOffset.Data + 23] });
            // Ambient takes bytes Data+24 to 27 and heatsink takes Data+28 to 31. A reply that
            // stops earlier throws IndexOutOfRangeException partway through, leaving data partly
            // updated and nothing logged.
            data.CyclerAmbientTemperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 24], bData[ResponseOffset.Data + 25], bData[ResponseOffset.Data + 26], bData[ResponseOffset.Data + 27] });
            data.CyclerHeatsinkTemperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 28], bData[ResponseOffset.Data + 29], bData[ResponseOffset.Data + 30], bData[ResponseOffset.Data + 31] });
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", m_ControllerLibName, data.deviceID, data.ResultCode));
            // The zones share one combined log entry, while ambient and heatsink each get their
            // own. Each reply therefore produces four log lines in total: result code, zones,
            // ambient and heatsink.
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperatures peltier zone 1 - 6: ", m_ControllerLibName, data.deviceID)
                + string.Format("{0}°C, ", data.PeltierZone1Temperature)
                + string.Format("{0}°C, ", data.PeltierZone2Temperature)
                + string.Format("{0}°C, ", data.PeltierZone3Temperature)
                + string.Format("{0}°C, ", data.PeltierZone4Temperature)
                + string.Format("{0}°C, ", data.PeltierZone5Temperature)
                + string.Format("{0}°C", data.PeltierZone6Temperature));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Cycler ambient temperature = {2}°C", m_ControllerLibName, data.deviceID, data.CyclerAmbientTemperature));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Cycler heatsink temperature = {2}°C", m_ControllerLibName, data.deviceID, data.CyclerHeatsinkTemperature));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
    }
}
