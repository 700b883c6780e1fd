/*
 * Holds the final temperatures of six heating zones, three on the left and three on the right,
 * reached after ramping. Values can be filled from one temperature, copied from the instrument
 * interface's ramping-completed data by an explicit cast, or set property by property. Because
 * this is a record, two instances compare equal when all six floats match. ToString renders every
 * zone on a single line of text.
 */
namespace Talbetra.Flash.Driver.ThermoController
{
    /// <summary>
    /// TCFinalTemperaturesDto
    /// </summary>
    public record TCFinalTemperaturesDto
    {
        /// <summary>
        /// TCFinalTemperaturesDto default constructor
        /// </summary>
        public TCFinalTemperaturesDto()
        {
        }

        /// <summary>
        /// TCFinalTemperaturesDto constructor
        /// </summary>
        /// <param name="temperature"></param>
        public TCFinalTemperaturesDto(float temperature)
        {
            // Every zone gets the same value, so new TCFinalTemperaturesDto(60f) yields 60 in all
            // six properties; single zones can be changed afterwards through their setters.
            FinalTemperatureForZoneL0 = temperature;
            FinalTemperatureForZoneL1 = temperature;
            FinalTemperatureForZoneL2 = temperature;
            FinalTemperatureForZoneR0 = temperature;
            FinalTemperatureForZoneR1 = temperature;
            FinalTemperatureForZoneR2 = temperature;
        }

        /// <summary>
        /// Left Zone 0 target temperature in °C
        /// </summary>
        public float FinalTemperatureForZoneL0 { get; set; }

        /// <summary>
        /// Left Zone 1 target temperature in °C
        /// </summary>
        public float FinalTemperatureForZoneL1 { get; set; }

        /// <summary>
        /// Left Zone 2 target temperature in °C
        /// </summary>
        public float FinalTemperatureForZoneL2 { get; set; }

        /// <summary>
        /// Right Zone 0 target temperature in °C
        /// </summary>
        public float FinalTemperatureForZoneR0 { get; set; }

        /// <summary>
        /// Right Zone 1 target temperature in °C
        /// </summary>
        public float FinalTemperatureForZoneR1 { get; set; }

        /// <summary>
        /// Right Zone 2 target temperature in °C
        /// </summary>
        public float FinalTemperatureForZoneR2 { get; set; }

        /// <summary>
        /// Convert data into TCFinalTemperaturesDto.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static explicit operator TCFinalTemperaturesDto(InstrumentInterface.TemperatureRampingCompletedData t)
        {
            // The cast is explicit, so callers must write (TCFinalTemperaturesDto)data; each zone
            // is copied under the same name with no conversion or range check.
            return new TCFinalTemperaturesDto()
            {
                FinalTemperatureForZoneL0 = t.FinalTemperatureForZoneL0,
                FinalTemperatureForZoneL1 = t.FinalTemperatureForZoneL1,
                FinalTemperatureForZoneL2 = t.FinalTemperatureForZoneL2,
                FinalTemperatureForZoneR0 = t.FinalTemperatureForZoneR0,
                FinalTemperatureForZoneR1 = t.FinalTemperatureForZoneR1,
                FinalTemperatureForZoneR2 = t.FinalTemperatureForZoneR2
            };
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>overriden string</returns>
        public override string ToString()
        {
            // Zones are written paired by level rather than grouped by side (L0, R0, L1, R1, L2,
            // R2) and separated by single spaces; for an instance built with 25 the text begins
            // "FinalTemperatureForZoneL0: 25 FinalTemperatureForZoneR0: 25".
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append($"FinalTemperatureForZoneL0: {this.FinalTemperatureForZoneL0}");
            sb.Append($" FinalTemperatureForZoneR0: {this.FinalTemperatureForZoneR0}");
            sb.Append($" FinalTemperatureForZoneL1: {this.FinalTemperatureForZoneL1}");
            sb.Append($" FinalTemperatureForZoneR1: {this.FinalTemperatureForZoneR1}");
            sb.Append($" FinalTemperatureForZoneL2: {this.FinalTemperatureForZoneL2}");
            sb.Append($" FinalTemperatureForZoneR2: {this.FinalTemperatureForZoneR2}");
            // The floats are formatted by string interpolation, so the current culture decides the
            // decimal separator; 37.5 may appear as 37,5.
            return sb.ToString();
        }
    }
}
