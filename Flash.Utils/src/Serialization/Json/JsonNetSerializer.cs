/*
 * Wraps Newtonsoft.Json with one settings object per instance: camel-cased property names,
 * indented output and a chosen default-value handling. Every method locks the same object, because
 * the settings can be changed and one Serialize overload alters them for the length of a call; the
 * lock keeps other calls from seeing that temporary value. SetDateTimeFormat changes the settings
 * for all later calls on the instance.
 */
using Flash.Utils.Serialization.Json.ContractResolvers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Flash.Utils.Serialization.Json
{

    public sealed class JsonNetSerializer
    {
        private readonly object _sync = new object();
        private readonly JsonSerializerSettings _settings;

        public JsonNetSerializer() : this(DefaultValueHandling.Include){}

        public JsonNetSerializer(DefaultValueHandling valueHandling)
        {
            // ProcessDictionaryKeys is off, so a property MyKey is written as myKey while a
            // dictionary key MyKey stays MyKey. The parameterless constructor's Include writes
            // properties even when they hold their default value.
            _settings = new JsonSerializerSettings
            {
                ContractResolver = new ContractResolverWithoutDelegates { NamingStrategy = new CamelCaseNamingStrategy {ProcessDictionaryKeys = false} },
                Formatting = Formatting.Indented,
                DefaultValueHandling = valueHandling
            };
        }

        private DefaultValueHandling DefaultValueHandling
        {
            get => _settings.DefaultValueHandling;
            set => _settings.DefaultValueHandling = value;
        }

        public TModel Deserialize<TModel>(string model)
        {
            lock (_sync)
                {
	                return JsonConvert.DeserializeObject<TModel>(model, _settings);
                }
        }

        public string Serialize<TModel>(TModel model)
        {
            lock (_sync)
                {
	                return JsonConvert.SerializeObject(model, _settings);
                }
        }

        public string Serialize<TModel>(TModel model, DefaultValueHandling defaultValueHandling)
        {
            lock (_sync)
                {
                    // The previous value is restored in finally, so the override applies only to
                    // this call, even when serialization throws.
                    var previous = DefaultValueHandling;
                    DefaultValueHandling = defaultValueHandling;
                    try
                    {
                        return JsonConvert.SerializeObject(model, _settings);
                    }
                    finally
                    {
                        DefaultValueHandling = previous;
                    }
                }
        }

        public void SetDateTimeFormat(string format)
        {
            lock (_sync)
                {
                    _settings.DateFormatString = format;
                }
        }
    }
}
