using Flash.Features.LowLevel.IdentitySeeders.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.IdentitySeeders.Registrations;

public static class IdentitySeedersServiceCollectionExtensions
{
    public static IServiceCollection AddIdentitySeeders(this IServiceCollection services)
    {
        services.AddTransient<IIdentitySeedService, IdentitySeedService>();
        return services;
    }
}
