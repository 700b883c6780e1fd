using Flash.Storages.Entities.Configuration;
using Flash.Storages.Entities.Services.Interfaces;
using Flash.Storages.Registrations;
using log4net;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Tests.Storages;

/// <summary>
/// The settings cache on the shipped Config (working folder = program folder, as Program runs) and the database
/// as ConfigureFlashEntitiesServices joins it: the file Database/Flash.db the shipped settings name.
/// </summary>
internal static class StorageFixture
{
    public static ServiceProvider Services(Action<IServiceCollection> more = null)
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        var services = new ServiceCollection();
        services.AddSingleton<ICSWLogger>(new CSWLogger(LogManager.GetLogger(typeof(StorageFixture))));
        services.AddCacheService();
        services.ConfigureFlashEntitiesServices();
        more?.Invoke(services);
        return services.BuildServiceProvider();
    }

    /// <summary>A new, migrated database.</summary>
    public static async Task<ServiceProvider> MigratedServices(Action<IServiceCollection> more = null)
    {
        DeleteDatabase();
        var provider = Services(more);
        using var scope = provider.CreateScope();
        await scope.ServiceProvider.GetRequiredService<IDatabaseMigrator>().MigrateAsync();
        return provider;
    }

    public static void DeleteDatabase()
    {
        SqliteConnection.ClearAllPools();
        var directory = Path.Combine(AppContext.BaseDirectory, "Database");
        if (Directory.Exists(directory))
        {
            Directory.Delete(directory, true);
        }
    }
}
