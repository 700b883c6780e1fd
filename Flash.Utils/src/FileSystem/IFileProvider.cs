using System;
using System.Threading.Tasks;

namespace Flash.Utils.FileSystem
{
    /// <summary>
    ///     Reads, writes and deserializes configuration files.
    /// </summary>
    public interface IFileProvider
    {
        object DeserializeObject(string content, Type type);

        T DeserializeXmlObject<T>(string content);

        DateTime GetLastWriteTime(string path);

        string ReadAllText(string file);

        void WriteAllText(string path, string content);

        Task WriteAllTextAsync(string path, string content);
    }
}
