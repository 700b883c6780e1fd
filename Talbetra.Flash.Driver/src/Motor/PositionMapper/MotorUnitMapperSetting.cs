using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Motor.PositionMapper
{
    /// <summary>
    ///     Maps motor steps to position units: position = steps * UnitPerStep + Offset.
    /// </summary>
    public class MotorUnitMapperSetting
    {
        [JsonProperty(Required = Required.Always)]
        public double UnitPerStep { get; set; }

        public double Offset { get; set; }
    }
}
