/*
 * Optional lower and upper imaging travel bounds; Required.Default lets either key be missing,
 * which leaves 0.
 */
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Motor
{
    public class ImagingTravelLimit
    {
        #region JSON serializable properties

        [JsonProperty(Required = Required.Default)]
        public double LowerLimit { get; set; }

        [JsonProperty(Required = Required.Default)]
        public double UpperLimit { get; set; }

        #endregion JSON serializable properties
    }
}
