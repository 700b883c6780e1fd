/*
 * Configuration for a pressure arm: the base arm settings plus one pressure-motor setting for each
 * arm axis.
 */
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.PressureMotor;
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.PressureArm
{
    public class PressureArmSetting : ArmSetting
    {
        [JsonProperty(Required = Required.Always)]
        public IDictionary<ArmAxes, PressureMotorSetting> AxisSetting { get; set; }
    }
}
