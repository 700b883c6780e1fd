/*
 * A required connection string plus an optional minimum log level, which is null when absent
 * unless the serializer populates defaults.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Flash.Configuration
{
    public class SQLiteSettings
    {
        [JsonProperty(Required = Required.Always)]
        public string ConnectionString { get; set; }

        [DefaultValue("None")]
        public string MinimumLogLevel { get; set; }
    }
}
