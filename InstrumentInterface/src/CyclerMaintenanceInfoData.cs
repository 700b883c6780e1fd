/*
 * Reports the end of a cycler maintenance process together with its measured values. processID
 * tells which process finished or was aborted. Three nominal calibration temperatures (LOW,
 * MEDIUM, HIGH) are followed by twelve sensor readings for each of those levels, 39 floats in all.
 * Unlike the properties in the other data types, these values are public fields, which the data
 * contract serializer handles the same way.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class CyclerMaintenanceInfoData : DeviceData
    {
        /// <summary>
        /// The numbering lines up with eProcessID in CyclerMaintenanceData; for example, 0x02 is
        /// START_CALIBRATION_PROCESS there and CALIBRATION_PROCESS_COMPLETED here.
        /// </summary>
        public enum eCyclerMaintenanceInfoProcessID : byte
        {
              ADJUSTMENT_PROCESS_COMPLETED                  = 0x00,
              ADJUSTMENT_PROCESS_ABORTED                    = 0x01,
              CALIBRATION_PROCESS_COMPLETED                 = 0x02,
              CALIBRATION_PROCESS_ABORTED                   = 0x03,
              READOUT_OF_ACTUAL_ADJUSTMENT_VALUES_COMPLETED = 0x04,
              CARTRIDGE_ENABLED                             = 0x05,
              CARTRIDGE_DISABLED                            = 0x06,

              // names used by the drivers
              PROCESS_FINISHED = ADJUSTMENT_PROCESS_COMPLETED,
              /// <summary>
              /// The driver names alias only the adjustment values, so PROCESS_FINISHED is 0x00 and
              /// PROCESS_ABORTED is 0x01, and a completed calibration (0x02) matches neither.
              /// Because aliases share a value, Enum.ToString may print either name.
              /// </summary>
              PROCESS_ABORTED = ADJUSTMENT_PROCESS_ABORTED,
        }

        [DataMember]
        public   eCyclerMaintenanceInfoProcessID processID { get; set; }
        /// <summary>
        /// These are the three nominal set points, one per level. The sensor readings below are
        /// grouped under them by their LOW, MEDIUM and HIGH suffixes.
        /// </summary>
        [DataMember]
        public  float nominalCalibrationTemperatureLOW;
        [DataMember]
        public  float nominalCalibrationTemperatureMEDIUM;
        [DataMember]
        public  float nominalCalibrationTemperatureHIGH;

        /// <summary>
        /// There are twelve readings per level, for sensors 1 to 12. With no explicit Order values,
        /// the serializer writes members alphabetically rather than in declaration order, so
        /// sensors 10 to 12 land next to sensor 1 instead of after sensor 9.
        /// </summary>
        [DataMember]
        public  float temperatureSensor1MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor2MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor3MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor4MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor5MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor6MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor7MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor8MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor9MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor10MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor11MaintenanceProcessValueLOW;
        [DataMember]
        public  float temperatureSensor12MaintenanceProcessValueLOW;

        [DataMember]
        public  float temperatureSensor1MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor2MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor3MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor4MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor5MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor6MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor7MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor8MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor9MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor10MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor11MaintenanceProcessValueMEDIUM;
        [DataMember]
        public  float temperatureSensor12MaintenanceProcessValueMEDIUM;

        [DataMember]
        public  float temperatureSensor1MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor2MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor3MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor4MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor5MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor6MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor7MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor8MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor9MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor10MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor11MaintenanceProcessValueHIGH;
        [DataMember]
        public  float temperatureSensor12MaintenanceProcessValueHIGH;

        /// <summary>
        /// Only the device ID is set here. Every float starts at 0 and processID at
        /// ADJUSTMENT_PROCESS_COMPLETED until the fields are filled.
        /// </summary>
        public CyclerMaintenanceInfoData(eDevice device) : base(device) { }
    }
}
