using Flash.Features.Business.PlateCreating.Abstractions;
using Flash.Features.Business.PlateCreating.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.PlateCreating.Registrations;

public static class PlateCreatingServiceCollectionExtensions
{
    public static IServiceCollection AddPlateCreatingFeature(this IServiceCollection services)
    {
        services.AddScoped<IPlateSuiteService, PlateSuiteService>();
        services.AddScoped<IPlateService, PlateService>();
        return services;
    }
}
