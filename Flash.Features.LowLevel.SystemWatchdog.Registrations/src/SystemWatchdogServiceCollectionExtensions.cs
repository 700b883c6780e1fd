using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.SystemWatchdog.Registrations;

public static class SystemWatchdogServiceCollectionExtensions
{
    /// <summary>
    /// No file of the program uses this feature's services; its registration has nothing to add.
    /// </summary>
    public static IServiceCollection AddSystemWatchdog(this IServiceCollection services) => services;
}
