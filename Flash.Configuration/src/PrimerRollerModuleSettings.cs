/*
 * Holds the primer roller module's plunger, pressure arm, roller, plate sensor and hardware
 * statistic settings, all required when read from JSON except LatchingError. CreatePartialInstance
 * returns a small copy that keeps only a few values: the plunger's Z home offset, the pressure
 * arm's Z force adjustment, the latching error and the hardware statistic.
 */
using System.Collections.Generic;
using Flash.Common.Configuration;
using Flash.Configuration.SensorSettings;
using Flash.Features.Business.HardwareStatistics.Abstractions.Models;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.PressureArm;
using Talbetra.Flash.Driver.PressureMotor;
using Talbetra.Flash.Driver.Sensor;
using Talbetra.Flash.Driver.TwoStateArm;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class PrimerRollerModuleSettings : ModuleConfigJson<PrimerRollerModuleSettings>
    {
        public int LatchingError { get; set; }
        [JsonProperty(Required = Required.Always)] public int ModuleID { get; set; }
        [JsonProperty(Required = Required.Always)] public LinearArmSetting PlungerSetting { get; set; }
        [JsonProperty(Required = Required.Always)] public PressureArmSetting PressureArmSetting { get; set; }
        [JsonProperty(Required = Required.Always)] public PrimerRollerStatistic HardwareStatistic { get; set; }

        /// <summary>
        /// The plate sensor is read through SensorSettingJsonConverter instead of default object
        /// handling.
        /// </summary>
        [JsonConverter(typeof(SensorSettingJsonConverter))]
        [JsonProperty(Required = Required.Always)] public SensorSetting PlateSensor { get; set; }

        [JsonProperty(Required = Required.Always)] public TwoStateArmSetting RollerSetting { get; set; }

        /// <summary>
        /// ModuleID, PlateSensor and RollerSetting are left at their defaults in the copy.
        /// </summary>
        public override PrimerRollerModuleSettings CreatePartialInstance()
        {
            // Needs PlungerSetting with a Z entry in AxisSetting; a null setting or missing Z key
            // makes this lookup throw.
            var offset = PlungerSetting.AxisSetting[ArmAxes.Z].Firmware.HomeOffset;
            var plunger = new LinearArmSetting
            {
                AxisSetting = new Dictionary<ArmAxes, Talbetra.Flash.Driver.Motor.MotorSetting>
                {
                    [ArmAxes.Z] = new Talbetra.Flash.Driver.Motor.MotorSetting
                    {
                        Firmware = new Talbetra.Flash.Driver.Motor.MotorSettingFw {HomeOffset = offset}
                    }
                }
            };

            // Same rule for the pressure arm: only the Z axis force adjustment survives, wrapped
            // in fresh objects.
            var force = PressureArmSetting.AxisSetting[ArmAxes.Z].PressSetting.ForceAdjustment;
            var pressureArm = new PressureArmSetting
            {
                AxisSetting = new Dictionary<ArmAxes, PressureMotorSetting>
                {
                    [ArmAxes.Z] = new PressureMotorSetting
                    {
                        PressSetting = new PressureMotorSettingFw {ForceAdjustment = force}
                    }
                }
            };

            // HardwareStatistic is assigned as it is rather than rebuilt, unlike the two arm
            // settings above.
            var settings = new PrimerRollerModuleSettings
            {
                PlungerSetting = plunger,
                PressureArmSetting = pressureArm,
                LatchingError = LatchingError,
                HardwareStatistic = HardwareStatistic
            };

            return settings;
        }
    }
}
