using Flash.Common.Configuration;
using Flash.Configuration.Sequence;

namespace Flash.Storages.Cache.Abstractions
{
    public interface IConfigFileSaver
    {
        /// <summary>
        /// Save the configuration file. Chache update automatically.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="configCacheKey"></param>
        /// <typeparam name="TConfigJson"></typeparam>
        /// <exception cref="InvalidOperationException">
        /// Unauthorized access or do not have authorization to write config file to the given path.
        /// Cannot save the file automatically.The cache will be saved until next start
        /// </exception>
        /// <exception cref="CacheKeyNotFoundOrAddedException">
        /// The key is not found or has not been added
        /// </exception>
        /// <exception cref="DataMisalignedException">
        /// The unpacked object's type is not matching the class specified in the key configuration
        /// </exception>
        /// <returns>The path of the file written and its content.</returns>
        (string fileName, string content) Save<TConfigJson>(TConfigJson config, ConfigCacheKey configCacheKey) 
            where TConfigJson : ConfigJson<TConfigJson>, new();

        /// <summary>
        /// Save the configuration file. Chache update automatically.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="configCacheKey"></param>
        /// <typeparam name="TConfigJson"></typeparam>
        /// <exception cref="InvalidOperationException">
        /// Unauthorized access or do not have authorization to write config file to the given path.
        /// Cannot save the file automatically.The cache will be saved until next start
        /// </exception>
        /// <exception cref="CacheKeyNotFoundOrAddedException">
        /// The key is not found or has not been added
        /// </exception>
        /// <exception cref="DataMisalignedException">
        /// The unpacked object's type is not matching the class specified in the key configuration
        /// </exception>
        /// <returns>The path of the file written and its content.</returns>
        (string fileName, string content) SavePartial<TConfigJson>(TConfigJson config, ConfigCacheKey configCacheKey)
            where TConfigJson : ModuleConfigJson<TConfigJson>, new();

        /// <summary>
        /// Save the configuration file. Chache update after restart.
        /// </summary>
        /// <param name="sequenceObject"></param>
        /// <param name="sequenceCacheKey"></param>
        /// <typeparam name="TSequenceObject"></typeparam>
        /// <exception cref="CacheKeyNotFoundOrAddedException">
        /// The key is not found or not added before using
        /// </exception>
        /// <exception cref="DataMisalignedException">
        /// The key prefix with the end of the file relative path is not matching or the type is unmatched the saved file
        /// </exception>
        /// <returns>The path of the file written and its content.</returns>
        (string fileName, string content) Save<TSequenceObject>(TSequenceObject sequenceObject, SequenceCacheKey sequenceCacheKey) 
            where TSequenceObject : ModuleSequence;
    }
}
