using System;
using Flash.Configuration;
using Flash.Features.Business.TemporaryDataCleaners.Abstractions;
using Flash.Features.Business.TemporaryDataCleaners.Core;
using Flash.Features.Business.TemporaryDataCleaners.Core.Worker;
using Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs;
using Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs.LogCleaners;
using Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs.LogCleaners.Configs;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.TemporaryDataCleaners.Registrations;

public static class TemporaryDataCleanersServiceCollectionExtensions
{
    /// <summary>
    /// The temporary data cleaner worker (started and stopped by the application lifecycle) and its clean jobs;
    /// each log cleaner takes its location and pattern from Config/TemporaryDataCleaner.json.
    /// </summary>
    public static IServiceCollection AddTemporaryDataCleaners(this IServiceCollection services)
    {
        AddLogCleaner<InstrumentLogCleaner>(services, c => (c.InstrumentFunctionLogLocation, c.InstrumentFunctionLogFilePattern));
        AddLogCleaner<ControlSoftwareLogCleaner>(services, c => (c.ControlSoftwareLogLocation, c.ControlSoftwareLogFilePattern));
        AddLogCleaner<HardwareDiagnosticLogCleaner>(services, c => (c.HardwareDiagnosticLogLocation, c.HardwareDiagnosticLogFilePattern));
        // The repository is scoped (database context): each clean takes it from a scope of its own.
        services.AddSingleton<ICleanJob>(sp => ActivatorUtilities.CreateInstance<ProcessedTaskFileCleaner>(sp,
            new Func<ISynchronizationTaskRepository>(() => sp.CreateScope().ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>())));

        services.AddSingleton<IImageCleaningService, ImageCleaningService>();
        services.AddSingleton<TemporaryDataCleanerWorker>();
        services.AddSingleton<ITemporaryDataCleanerWorker>(sp => sp.GetRequiredService<TemporaryDataCleanerWorker>());
        services.AddSingleton<ITemporaryDataCleaningStatus>(sp => sp.GetRequiredService<TemporaryDataCleanerWorker>());

        return services;
    }

    private static void AddLogCleaner<TCleaner>(IServiceCollection services,
        Func<TemporaryDataCleanerConfigJson, (string location, string pattern)> select)
        where TCleaner : class, ICleanJob
    {
        services.AddSingleton<ICleanJob, TCleaner>();
        services.AddSingleton<ILogCleanerConfig>(sp =>
        {
            var config = sp.GetRequiredService<ICacheService>()
                .GetConfigCacheItem<TemporaryDataCleanerConfigJson>(ConfigCacheKey.TemporaryDataCleanerConfigJson);
            var (location, pattern) = select(config);
            return new LogCleanerConfig(typeof(TCleaner).Name + "Config", location, pattern, config.StandardLogRetentionPeriod);
        });
    }
}
