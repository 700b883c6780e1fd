/*
 * Movement parameters read from JSON. Every property is Required.Always, so Json.NET rejects a
 * document that omits one or sets it to null. FlashMotor uses Velocity and Acceleration as the
 * defaults for NaN arguments and clamps moves to the Min and Max pairs.
 */
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Motor
{
#nullable disable
    public class MotorMoveSetting
    {
        #region JSON serializable properties

        [JsonProperty(Required = Required.Always)]
        public float Acceleration { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float HomeAcceleration { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float HomeVelocity { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float MaxAcceleration { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float MaxVelocity { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float MinAcceleration { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float MinVelocity { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float Velocity { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int Timeout { get; set; }

        #endregion JSON serializable properties
    }
#nullable restore
}
