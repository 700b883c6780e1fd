/*
 * Reads the whole file at the path as text and deserializes it into a T with Newtonsoft.
 */
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class JsonDeserializer<T> : IJsonDeserializer<T> where T : class, new()
    {
        public T Deserialize(string filename)
        {
            var contents = System.IO.File.ReadAllText(filename);
            return JsonConvert.DeserializeObject<T>(contents);
        }
    }
}
