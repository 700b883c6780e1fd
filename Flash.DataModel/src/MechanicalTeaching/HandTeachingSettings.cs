/*
 * Hand teaching search configuration: a step size, per-axis radius and starting-position arrays,
 * and a start offset, all required in the JSON. The starting position comes from the key
 * InitialPosition. The computed InitialPosition property is JsonIgnore, so the two don't clash.
 */
using Flash.Common.Configuration;
using Flash.Common.Coordinate;
using Newtonsoft.Json;
using System;

namespace Flash.DataModel.MechanicalTeaching
{
    public class HandTeachingSettings : ConfigJson<HandTeachingSettings>
    {
        #region Properties

        [Obsolete]
        public double PlateWidth { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double SearchStepSize { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double[] SearchRadius { get; set; }

        [JsonProperty("InitialPosition", Required = Required.Always)]
        public double[] StartingPosition { get; set; }

        [JsonProperty(Required = Required.Always)]
        public HandTeachingOffset SearchStartPositionOffset { get; set; }
        #endregion Properties

        [JsonIgnore]
        public Coordinates InitialPosition
        {
            // Array order is X1, Y, X2, so [10, 20, 30] gives X1=10, Y=20, X2=30. An array shorter
            // than three throws IndexOutOfRangeException, and each read builds a new Coordinates.
            get => new() {[Axis.X1] = StartingPosition[0], [Axis.Y] = StartingPosition[1], [Axis.X2] = StartingPosition[2] };
        }

        [JsonIgnore]
        public Coordinates MaxSearchRadius
        {
            get => new() {[Axis.X1] = SearchRadius[0], [Axis.Y] = SearchRadius[1], [Axis.X2] = SearchRadius[2] };
        }
    }
}
