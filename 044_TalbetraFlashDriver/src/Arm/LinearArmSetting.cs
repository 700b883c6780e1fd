using System.Collections.Generic;
using Newtonsoft.Json;
using Talbetra.Flash.Driver.Motor;

namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// An arm of motors, one per axis.
/// </summary>
public class LinearArmSetting : ArmSetting
{
    [JsonProperty(Required = Required.Always)]
    public IDictionary<ArmAxes, MotorSetting> AxisSetting { get; set; }
}
