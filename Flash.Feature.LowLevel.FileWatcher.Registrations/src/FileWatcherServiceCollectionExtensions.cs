using Microsoft.Extensions.DependencyInjection;

namespace Flash.Feature.LowLevel.FileWatcher.Registrations;

public static class FileWatcherServiceCollectionExtensions
{
    /// <summary>
    /// No file of the program uses this feature's services; its registration has nothing to add.
    /// </summary>
    public static IServiceCollection AddFileWatcher(this IServiceCollection services) => services;
}
