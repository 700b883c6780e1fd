/*
 * Decodes the reply to the cartridge temperature request into twelve sensor readings on the shared
 * data object and logs them on one line. The base gets request length 3 and response length 52
 * from MessageLength. The payload read here is 48 bytes: twelve 4-byte values back to back,
 * starting at ResponseOffset.Data. Helper.FloatConversion rebuilds each value from its four bytes,
 * in the order they arrive.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command {
    internal sealed class GetCyclerCartridgeTemperaturesCommand : AbstractCommand<GetCyclerCartridgeTemperaturesData> {
        //*******************************************************************
        public GetCyclerCartridgeTemperaturesCommand(GetCyclerCartridgeTemperaturesData data)
            : base(Opcode.GetCyclerCartridgeTemperatures,
            MessageLength.GetVersionRequest,
            MessageLength.GetCyclerCartridgeTemperaturesResponse, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            // The device's result code is copied into data, but it does not decide the return
            // value: ParseResponse reports ESUCCESS whatever code the device sent, so callers must
            // check data.ResultCode themselves.
            data.ResultCode = (eResultCode)bData[ResponseOffset.Result];
            // Sensor n sits at ResponseOffset.Data + 4 × (n − 1), so sensor 1 takes bytes Data to
            // Data+3. Each slot is spelled out on its own, so adding or moving a sensor means
            // editing its four indexes by hand.
            data.CartridgeSensor1Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data], bData[ResponseOffset.Data + 1], bData[ResponseOffset.Data + 2], bData[ResponseOffset.Data + 3] });
            data.CartridgeSensor2Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 4], bData[ResponseOffset.Data + 5], bData[ResponseOffset.Data + 6], bData[ResponseOffset.Data + 7] });
            data.CartridgeSensor3Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 8], bData[ResponseOffset.Data + 9], bData[ResponseOffset.Data + 10], bData[ResponseOffset.Data + 11] });
            data.CartridgeSensor4Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 12], bData[ResponseOffset.Data + 13], bData[ResponseOffset.Data + 14], bData[ResponseOffset.Data + 15] });
            data.CartridgeSensor5Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 16], bData[ResponseOffset.Data + 17], bData[ResponseOffset.Data + 18], bData[ResponseOffset.Data + 19] });
            data.CartridgeSensor6Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 20], bData[ResponseOffset.Data + 21], bData[ResponseOffset.Data + 22], bData[ResponseOffset.Data + 23] });
            data.CartridgeSensor7Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 24], bData[ResponseOffset.Data + 25], bData[ResponseOffset.Data + 26], bData[ResponseOffset.Data + 27] });
            data.CartridgeSensor8Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 28], bData[ResponseOffset.Data + 29], bData[ResponseOffset.Data + 30], bData[ResponseOffset.Data + 31] });
            data.CartridgeSensor9Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 32], bData[ResponseOffset.Data + 33], bData[ResponseOffset.Data + 34], bData[ResponseOffset.Data + 35] });
            data.CartridgeSensor10Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 36], bData[ResponseOffset.Data + 37], bData[ResponseOffset.Data + 38], bData[ResponseOffset.Data + 39] });
            data.CartridgeSensor11Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 40], bData[ResponseOffset.Data + 41], bData[ResponseOffset.Data + 42], bData[ResponseOffset.Data + 43] });
            // Sensor 12 is the last slot, bytes Data+44 to Data+47. A reply that ends earlier
            // throws IndexOutOfRangeException at the first missing index, leaving data partly
            // filled and nothing logged.
            data.CartridgeSensor12Temperature = Helper.FloatConversion(new byte[] { bData[ResponseOffset.Data + 44], bData[ResponseOffset.Data + 45], bData[ResponseOffset.Data + 46], bData[ResponseOffset.Data + 47] });
            // All twelve readings go into one log entry, each with a °C suffix and a comma
            // separator except the last. string.Format here formats the numbers with the current
            // culture's rules.
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Cartridge temperature sensor data 1-12: ", m_ControllerLibName, data.deviceID)
                + string.Format("{0}°C, ", data.CartridgeSensor1Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor2Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor3Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor4Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor5Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor6Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor7Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor8Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor9Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor10Temperature)
                + string.Format("{0}°C, ", data.CartridgeSensor11Temperature)
                + string.Format("{0}°C", data.CartridgeSensor12Temperature));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
    }
}
