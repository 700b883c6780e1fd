using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Entities.Bridges;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Entities.Repositories;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.Entities.Services;
using Flash.Storages.Entities.Services.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Flash.Storages.Entities.Configuration;

public static class FlashEntitiesServiceCollectionExtensions
{
    /// <summary>
    /// The database (SQLite file named by ApplicationSettings' SQLiteSettings), its repositories,
    /// migrator and configurator; all scoped, as the context. The program's configuration (ApplicationSettings.json)
    /// gives the least level of its own log, SQLiteSettings' MinimumLogLevel.
    /// </summary>
    public static IServiceCollection ConfigureFlashEntitiesServices(this IServiceCollection services)
    {
        services.AddDbContext<FlashDbContext>((provider, options) => options.UseSqlite(
            provider.GetRequiredService<ICacheService>().GetApplicationSettingsConfigJson().SQLiteSettings.ConnectionString));
        services.AddOptions<LoggerFilterOptions>().Configure<IServiceProvider>((options, provider) =>
        {
            if (provider.GetService<IConfiguration>()?["SQLiteSettings:MinimumLogLevel"] is { } level)
                options.AddFilter(DbLoggerCategory.Name, Enum.Parse<LogLevel>(level));
        });
        services.AddScoped<IDatabaseMigrator, DatabaseMigrator>();
        services.AddScoped<IDatabaseConfigurator, DatabaseConfigurator>();
        services.AddScoped<ISynchronizationTaskRepository, SynchronizationTaskRepository>();
        services.AddScoped<IFlashPlateRepository, FlashPlateRepository>();
        services.AddScoped<IFlashTaskRepository, FlashTaskRepository>();
        services.AddScoped<IFlashPlateManagementService, FlashPlateManagementService>();
        services.AddSingleton<IFlashDataModelConverter, FlashDataModelConverter>();
        services.AddSingleton<IRepositoryBridge, RepositoryBridge>();
        return services;
    }
}
