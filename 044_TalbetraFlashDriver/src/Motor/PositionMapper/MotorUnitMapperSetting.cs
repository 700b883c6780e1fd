using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Motor.PositionMapper;

/// <summary>
/// Linear relation between user units and motor steps: position = steps * UnitPerStep + Offset.
/// </summary>
public class MotorUnitMapperSetting
{
    [JsonProperty(Required = Required.Always)]
    public double UnitPerStep { get; set; }

    public double Offset { get; set; }
}
