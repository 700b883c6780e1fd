using Flash.Features.Business.SystemSettingsManager.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.SystemSettingsManager.Registrations;

public static class SystemSettingsManagerServiceCollectionExtensions
{
    public static IServiceCollection AddSystemSettingsManagers(this IServiceCollection services)
    {
        services.AddSingleton<ISystemSettingsReader, SystemSettingsReader>();
        return services;
    }
}
