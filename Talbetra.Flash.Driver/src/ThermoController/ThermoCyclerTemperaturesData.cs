/*
 * Holds the thermocycler's six Peltier zone temperatures, its heatsink and ambient temperatures,
 * and a result code. The values are copied from an InstrumentInterface GetCyclerTemperaturesData
 * response or set directly, and can be printed as one line of text. A message-only exception type
 * for thermocycler device errors is defined alongside.
 */
using InstrumentInterface;

using eResultCode = InstrumentInterface.eResultCode;

namespace Talbetra.Flash.Driver.ThermoController
{
    public class ThermoCyclerTemperaturesData
    {
        public ThermoCyclerTemperaturesData()
        {
            // Sets the same value the property would already hold; all temperatures stay at 0.
            ResultCode = default(eResultCode);
        }

        public ThermoCyclerTemperaturesData(GetCyclerTemperaturesData data)
        {
            // All eight temperatures and the result code are copied one to one, with no
            // conversion.
            PeltierZone1Temperature = data.PeltierZone1Temperature;
            PeltierZone2Temperature = data.PeltierZone2Temperature;
            PeltierZone3Temperature = data.PeltierZone3Temperature;
            PeltierZone4Temperature = data.PeltierZone4Temperature;
            PeltierZone5Temperature = data.PeltierZone5Temperature;
            PeltierZone6Temperature = data.PeltierZone6Temperature;
            CyclerHeatsinkTemperature = data.CyclerHeatsinkTemperature;
            CyclerAmbientTemperature = data.CyclerAmbientTemperature;
            ResultCode = data.ResultCode;
        }

        public eResultCode ResultCode { get; set; }

        public float CyclerAmbientTemperature { get; set; }

        public float CyclerHeatsinkTemperature { get; set; }

        public float PeltierZone1Temperature { get; set; }

        public float PeltierZone2Temperature { get; set; }

        public float PeltierZone3Temperature { get; set; }

        public float PeltierZone4Temperature { get; set; }

        public float PeltierZone5Temperature { get; set; }

        public float PeltierZone6Temperature { get; set; }

        public override string ToString()
        {
            // The ambient and heatsink entries end with a comma and a space, the zone entries with
            // a space only; ResultCode is not printed.
            return $"CyclerAmbientTemperature={CyclerAmbientTemperature}, "
                + $"CyclerHeatsinkTemperature={CyclerHeatsinkTemperature}, "
                + $"PeltierZone1Temperature={PeltierZone1Temperature} "
                + $"PeltierZone2Temperature={PeltierZone2Temperature} "
                + $"PeltierZone3Temperature={PeltierZone3Temperature} "
                + $"PeltierZone4Temperature={PeltierZone4Temperature} "
                + $"PeltierZone5Temperature={PeltierZone5Temperature} "
                + $"PeltierZone6Temperature={PeltierZone6Temperature}"
            ;
        }
    }

    public class ThermocyclerDeviceException : Exception
    {
        /// <summary>
        /// Carries only a message; no inner exception or error code is kept.
        /// </summary>
        public ThermocyclerDeviceException(
            string message
        ) : base(
            message
        ) { }
    }
}
