/*
 * Turns text into objects and reads or writes files behind IFileProvider. JSON goes through
 * Newtonsoft.Json and XML through XmlSerializer. The file calls forward to System.IO.File, and the
 * async write returns File's own task for the caller to await.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Flash.Utils.FileSystem
{
    public class FileProvider : IFileProvider
    {
        public object DeserializeObject(string content, Type type)
        {
            // With Populate, a member that is missing from the JSON takes the value of its
            // DefaultValue attribute instead of its type's default.
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                DefaultValueHandling = DefaultValueHandling.Populate
            };

            return JsonConvert.DeserializeObject(content, type, jsonSerializerSettings);
        }

        public T DeserializeXmlObject<T>(string content)
        {
            var serializer = new XmlSerializer(typeof(T));

            // The reader wraps only the given string and is disposed once Deserialize returns; the
            // cast throws if the XML root does not map to T.
            using (var reader = new StringReader(content))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public DateTime GetLastWriteTime(string path)
        {
            return File.GetLastWriteTime(path);
        }

        public string ReadAllText(string file)
        {
           return File.ReadAllText(file);
        }

        public void WriteAllText(string path, string content)
        {
            File.WriteAllText(path, content);
        }

        public Task WriteAllTextAsync(string path, string content)
        {
            return File.WriteAllTextAsync(path, content);
        }
    }
}
