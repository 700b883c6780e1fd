namespace Flash.Storages.Cache.Abstractions
{
    public interface ISequencesCache
    {
        /// <summary>
        /// Return a Sequence of the given key. Convert and return default value on failure.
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
        TCachedValue GetSequenceCacheItem<TCachedValue>(SequenceCacheKey enumKey);

        /// <summary>
        /// Sets the sequence cache item.
        /// </summary>
        /// <param name="enumKey"></param>
        /// <param name="value"></param>
        void SetSequenceCacheItem(SequenceCacheKey enumKey, object value);
    }
}
