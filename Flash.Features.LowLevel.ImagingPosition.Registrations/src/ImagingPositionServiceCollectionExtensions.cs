using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.ImagingPosition.Registrations;

public static class ImagingPositionServiceCollectionExtensions
{
    public static IServiceCollection AddImagingPositionFeature(this IServiceCollection services)
    {
        services.AddSingleton<ImagingHandPositionService>();
        services.AddSingleton<IImagingHandPositionService>(sp => sp.GetRequiredService<ImagingHandPositionService>());
        services.AddSingleton<IHandCameraTuningService>(sp => sp.GetRequiredService<ImagingHandPositionService>());
        return services;
    }
}
