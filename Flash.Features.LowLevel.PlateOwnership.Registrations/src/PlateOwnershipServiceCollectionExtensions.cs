using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.PlateOwnership.Registrations;

public static class PlateOwnershipServiceCollectionExtensions
{
    /// <summary>
    /// Nothing in the program uses a plate ownership service: plate creation records the owners itself.
    /// </summary>
    public static IServiceCollection AddPlateOwnership(this IServiceCollection services)
    {
        return services;
    }
}
