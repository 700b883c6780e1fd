/*
 * Builds a T, a class with a parameterless constructor, from a named file.
 */
namespace Flash.Configuration;

public interface IJsonDeserializer<out T> where T : class, new()
{
    T Deserialize(string filename);
}
