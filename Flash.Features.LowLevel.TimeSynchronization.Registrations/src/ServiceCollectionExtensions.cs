using Flash.Features.LowLevel.TimeSynchronization.Abstractions;
using Flash.Features.LowLevel.TimeSynchronization.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.TimeSynchronization.Registrations;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddTimeSynchronization(this IServiceCollection services)
    {
        services.AddTransient<ITimeSynchronizationHelper, TimeSynchronizationHelper>();
        return services;
    }
}
