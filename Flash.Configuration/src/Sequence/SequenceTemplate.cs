using System.Collections.Generic;
using Newtonsoft.Json;

namespace Flash.Configuration.Sequence
{
    /// <summary>
    /// A template of a single sequence containing it steps.
    /// </summary>
    public class SequenceTemplate 
    {
        [JsonProperty(Required = Required.Always)]
        public IList<SequenceTemplateData> Steps { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; set; }
    }

    /// <summary>
    /// Represents a single move of a sequence, contains a flag representing relative or absolute and the corresponding sequence
    /// </summary>
    public class SequenceTemplateData 
    {
        public bool Absolute { get; set; }

        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(SequenceTemplateJsonConverter))]
        public Sequence Sequence { get; set; }
    }
}
