using Flash.Features.Business.ResourcesAvailability.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.ResourcesAvailability.Registrations;

public static class ResourcesAvailabilityServiceCollectionExtensions
{
    public static IServiceCollection AddResourcesAvailability(this IServiceCollection services)
    {
        services.AddSingleton<IResourcesAvailabilityChecker, ResourcesAvailabilityChecker>();
        return services;
    }
}
