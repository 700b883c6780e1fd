using System;
using System.Linq;
using System.Reflection;
using Flash.Storages.Cache.Abstractions.Attributes;

namespace Flash.Storages.Cache.Abstractions.Extensions
{
    /// <summary>
    ///     Reads the attributes of a cache key. A key written under several names carries its
    ///     attributes on one of them, so all fields holding the key's value are searched.
    /// </summary>
    public static class ConfigCacheKeyExtensions
    {
        public static string GetPathForConfigFile(this ConfigCacheKey key) =>
            GetKeyAttribute<PathForConfigFileAttribute>(key)?.Path;

        public static string GetPathForConfigFile(this SequenceCacheKey key) =>
            GetKeyAttribute<PathForConfigFileAttribute>(key)?.Path;

        public static Type GetCacheType(this ConfigCacheKey key) =>
            GetKeyAttribute<CacheTypeAttribute>(key)?.Type;

        public static TAttribute GetKeyAttribute<TAttribute>(Enum key)
            where TAttribute : Attribute
        {
            return key.GetType()
                      .GetFields(BindingFlags.Public | BindingFlags.Static)
                      .Where(field => Equals(field.GetValue(null), key))
                      .Select(field => field.GetCustomAttribute<TAttribute>())
                      .FirstOrDefault(attribute => attribute != null);
        }
    }
}
