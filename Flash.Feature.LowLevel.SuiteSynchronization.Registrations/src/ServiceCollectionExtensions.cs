using Flash.Feature.LowLevel.SuiteSynchronization.Abstractions;
using Flash.Feature.LowLevel.SuiteSynchronization.Core;
using Flash.Feature.LowLevel.SuiteSynchronization.Core.Worker;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Feature.LowLevel.SuiteSynchronization.Registrations;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// The activity synchronizer, the per-task Suite synchronization service and the hosted worker that drives them.
    /// </summary>
    public static IServiceCollection AddSuiteSynchronizerWorker(this IServiceCollection services)
    {
        services.AddSingleton<IActivitySynchronizer, ActivitySynchronizer>();
        services.AddScoped<ISuiteSynchronizationService, SuiteSynchronizationService>();
        services.AddSingleton<SuiteSynchronizerWorker>();
        services.AddHostedService(sp => sp.GetRequiredService<SuiteSynchronizerWorker>());
        return services;
    }
}
