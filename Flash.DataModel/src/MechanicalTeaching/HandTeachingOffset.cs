/*
 * Offsets on the X1, X2, Y and Z axes, loaded as configuration JSON. Every property is
 * Required.Always, so a file missing any of them fails to deserialize.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.DataModel.MechanicalTeaching
{
    public class HandTeachingOffset : ConfigJson<HandTeachingOffset>
    {
        #region Properties

        [JsonProperty(Required = Required.Always)]
        public double X1 { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double X2 { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Y { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Z { get; set; }

        #endregion Properties
    }
}
