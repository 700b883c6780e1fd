/*
 * Requests one measured value chosen by requestedValue and returns it as a float, with the shared
 * result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class MeasurementData : DeviceData
    {
        /// <summary>
        /// The value's unit follows the chosen quantity, such as volts or newtons.
        /// PRESENCE_SENSOR_VOLTAGE is 0xAA, apart from the run 0x00 to 0x05, and the driver names
        /// alias only the first five entries.
        /// </summary>
        public enum ERequestedValue : byte
        {
              ADC_VALUE_VOLT            = 0x00
            , BOARD_TEMPERATURE         = 0x01
            , FORCE_NEWTON              = 0x02
            , HIGH_POWER_LED_CURRENT    = 0x03
            , HIGH_POWER_LED_TEMPERATURE = 0x04
            , HIGH_POWER_LED_VOLTAGE    = 0x05
            , PRESENCE_SENSOR_VOLTAGE   = 0xAA,

            // names used by the drivers
            eADC = ADC_VALUE_VOLT,
            eTEMPERATURE = BOARD_TEMPERATURE,
            eForce = FORCE_NEWTON,
            LED_CURRENT = HIGH_POWER_LED_CURRENT,
            LED_TEMPERATURE = HIGH_POWER_LED_TEMPERATURE,
        }

        [DataMember]
        public ERequestedValue requestedValue { get; set; }
        [DataMember]
        public eResultCode result { get; set; }
        [DataMember]
        public float actualMeasurementValue { get; set; }

        public MeasurementData(eDevice device) : base(device) { }
    }
}
