/*
 * Carries twelve cartridge sensor temperatures and a result code as settable properties. They are
 * either copied from an InstrumentInterface GetCyclerCartridgeTemperaturesData response or filled
 * in directly, and the temperatures can be formatted as one line of text. Float32 is an alias for
 * System.Single, the same type as float.
 */
using InstrumentInterface;

using eResultCode = InstrumentInterface.eResultCode;
using Float32 = System.Single;

namespace Talbetra.Flash.Driver.ThermoController
{
    public class ThermoCyclerCartridgeTemperaturesData
    {
        /// <summary>
        /// Leaves every temperature at 0 and ResultCode at its default enum value, for callers that
        /// fill in the properties afterwards.
        /// </summary>
        public ThermoCyclerCartridgeTemperaturesData()
        {
        }

        public ThermoCyclerCartridgeTemperaturesData(GetCyclerCartridgeTemperaturesData data)
        {
            // Each sensor value is copied one to one, with no conversion or range check.
            CartridgeSensor1Temperature = data.CartridgeSensor1Temperature;
            CartridgeSensor2Temperature = data.CartridgeSensor2Temperature;
            CartridgeSensor3Temperature = data.CartridgeSensor3Temperature;
            CartridgeSensor4Temperature = data.CartridgeSensor4Temperature;
            CartridgeSensor5Temperature = data.CartridgeSensor5Temperature;
            CartridgeSensor6Temperature = data.CartridgeSensor6Temperature;
            CartridgeSensor7Temperature = data.CartridgeSensor7Temperature;
            CartridgeSensor8Temperature = data.CartridgeSensor8Temperature;
            CartridgeSensor9Temperature = data.CartridgeSensor9Temperature;
            CartridgeSensor10Temperature = data.CartridgeSensor10Temperature;
            CartridgeSensor11Temperature = data.CartridgeSensor11Temperature;
            CartridgeSensor12Temperature = data.CartridgeSensor12Temperature;
            // The result code is copied too, so callers can check the device's result alongside
            // the values.
            ResultCode = data.ResultCode;
        }

        public eResultCode ResultCode { get; set; }

        /// <summary>
        /// Sensors 10 to 12 are declared first, but ToString prints them in numeric order from 1 to
        /// 12.
        /// </summary>
        public Float32 CartridgeSensor10Temperature { get; set; }

        public Float32 CartridgeSensor11Temperature { get; set; }

        public Float32 CartridgeSensor12Temperature { get; set; }

        public Float32 CartridgeSensor1Temperature { get; set; }

        public Float32 CartridgeSensor2Temperature { get; set; }

        public Float32 CartridgeSensor3Temperature { get; set; }

        public Float32 CartridgeSensor4Temperature { get; set; }

        public Float32 CartridgeSensor5Temperature { get; set; }

        public Float32 CartridgeSensor6Temperature { get; set; }

        public Float32 CartridgeSensor7Temperature { get; set; }

        public Float32 CartridgeSensor8Temperature { get; set; }

        public Float32 CartridgeSensor9Temperature { get; set; }

        public override string ToString()
        {
            // Entries are separated by single spaces, with none after the last; ResultCode is not
            // included, so a failed read prints only its temperatures.
            return $"CartridgeSensor1Temperature={CartridgeSensor1Temperature} "
                + $"CartridgeSensor2Temperature={CartridgeSensor2Temperature} "
                + $"CartridgeSensor3Temperature={CartridgeSensor3Temperature} "
                + $"CartridgeSensor4Temperature={CartridgeSensor4Temperature} "
                + $"CartridgeSensor5Temperature={CartridgeSensor5Temperature} "
                + $"CartridgeSensor6Temperature={CartridgeSensor6Temperature} "
                + $"CartridgeSensor7Temperature={CartridgeSensor7Temperature} "
                + $"CartridgeSensor8Temperature={CartridgeSensor8Temperature} "
                + $"CartridgeSensor9Temperature={CartridgeSensor9Temperature} "
                + $"CartridgeSensor10Temperature={CartridgeSensor10Temperature} "
                + $"CartridgeSensor11Temperature={CartridgeSensor11Temperature} "
                + $"CartridgeSensor12Temperature={CartridgeSensor12Temperature}"
                ;
        }
    }
}
