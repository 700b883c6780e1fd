/*
 * Instance wrapper over JsonConvert behind IJsonConverter. Null settings select the JsonConvert
 * overload without settings, which uses Newtonsoft's global default settings.
 */
using Newtonsoft.Json;

namespace Flash.Utils.Serialization.Json
{

    public class JsonConverter : IJsonConverter
    {
        public TModel DeserializeObject<TModel>(string json, JsonSerializerSettings settings = null)
        {
            return settings != null ? JsonConvert.DeserializeObject<TModel>(json, settings) : JsonConvert.DeserializeObject<TModel>(json);
        }

        public string SerializeObject(object value, JsonSerializerSettings settings = null)
        {
            return settings != null ? JsonConvert.SerializeObject(value, settings) : JsonConvert.SerializeObject(value);
        }
    }
}
