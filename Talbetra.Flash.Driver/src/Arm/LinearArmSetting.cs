using System.Collections.Generic;
using Talbetra.Flash.Driver.Motor;
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Arm
{
    /// <summary>
    ///     Arm whose axes are driven by motors.
    /// </summary>
    public class LinearArmSetting : ArmSetting
    {
        [JsonProperty(Required = Required.Always)]
        public IDictionary<ArmAxes, MotorSetting> AxisSetting { get; set; }
    }
}
