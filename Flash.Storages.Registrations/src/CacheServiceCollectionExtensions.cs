using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Core;
using Flash.Utils.FileSystem;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Flash.Storages.Registrations;

public static class CacheServiceCollectionExtensions
{
    /// <summary>
    /// The configuration cache: files of the Config folder with their overlays, typed, in memory.
    /// </summary>
    public static IServiceCollection AddCacheService(this IServiceCollection services)
    {
        services.AddMemoryCache();
        services.TryAddSingleton<IFileProvider, FileProvider>();
        services.TryAddSingleton<IFileSystemUtility, FileSystemUtility>();
        services.TryAddSingleton<IFileCommands, FileCommands>();
        services.AddSingleton<IConfigCache, ConfigCache>();
        services.AddSingleton<ISequencesCache, SequencesCache>();
        services.AddSingleton<ICacheImmutabilities, CacheImmutabilities>();
        services.AddSingleton<ICacheService, CacheService>();
        services.AddSingleton<IConfigFileSaver, ConfigFileSaver>();
        return services;
    }
}
