/*
 * Lists the audio directory name and six audio file names as required strings. A JSON file without
 * any one of them, or with one set to null, fails to deserialize.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class AudioConfigJson : ConfigJson<AudioConfigJson>
    {
        /// <summary>
        /// None of the seven members has a default, so every one must appear in the JSON.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string AudioDirectoryName { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string BeepAudioFileName { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string CriticalAudioFileName { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string ErrorAudioFileName { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string FinishedAudioFileName { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string WarningAudioFileName { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string WelcomeAudioFileName { get; set; }
    }
}
