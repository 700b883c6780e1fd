using System;

namespace Flash.Storages.Cache.Abstractions.Attributes
{
    /// <summary>
    ///     Type the cache item of a key is read into.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CacheTypeAttribute : Attribute
    {
        public CacheTypeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
