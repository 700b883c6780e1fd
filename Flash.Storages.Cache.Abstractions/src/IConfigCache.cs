namespace Flash.Storages.Cache.Abstractions
{
    public interface IConfigCache
    {
        /// <summary>
        /// Return an Config of the given key. Convert and return default value on failure.
        /// Parse exception will occurs if the return object is failed to parse.
        /// </summary>
        /// <typeparam name="TCachedValue">Class of the return object</typeparam>
        /// <param name="enumKey"></param>
        /// <exception cref="CacheKeyNotFoundOrAddedException">
        /// The key is not found or has not been added
        /// </exception> 
        /// <exception cref="CastFailedException">
        /// The object is not convertable to the return type.
        /// </exception>
        /// <exception cref="NullReferenceException"></exception>
        /// <returns>Object of the given key</returns>
        TCachedValue GetConfigCacheItem<TCachedValue>(ConfigCacheKey enumKey);

        /// <summary>
        /// Set a Config with a given key and value
        /// </summary>
        /// <param name="enumKey"></param>
        /// <param name="value"></param>
        void SetConfigCacheItem(ConfigCacheKey enumKey, object value);
    }
}
