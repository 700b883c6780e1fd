/*
 * Base class for configuration objects held as JSON. ToJson serializes the object through a
 * serializer that each instance holds. Clone makes a deep copy by serializing and then
 * deserializing as the requested type. CanOverrideFile is a flag that only subclasses can set.
 */
using Flash.Utils.Serialization.Json;
using Newtonsoft.Json;

namespace Flash.Common.Configuration
{
    public abstract class ConfigJson
    {
        public bool CanOverrideFile { get; private set; }

        protected void SetCanOverrideFile(bool canOverrideFile)
        {
            CanOverrideFile = canOverrideFile;
        }

        public TResult Clone<TResult>() where TResult : ConfigJson
        {
            // Defaults are included so that values equal to their default survive the round trip,
            // instead of being dropped and then repopulated or found missing.
            string json = ToJson(DefaultValueHandling.Include);
            return _serializer.Deserialize<TResult>(json);
        }

        public string ToJson(DefaultValueHandling defaultValueHandling)
        {
            return _serializer.Serialize(this, defaultValueHandling);
        }

        #region private fields                                               

        private readonly JsonNetSerializer _serializer = new();

        #endregion
    }

    public abstract class ConfigJson<T> : ConfigJson where T : ConfigJson<T>, new()
    {
    }
}
