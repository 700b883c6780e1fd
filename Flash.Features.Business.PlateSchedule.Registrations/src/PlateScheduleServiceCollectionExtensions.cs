using Flash.Features.Business.PlateProcessing.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.PlateSchedule.Registrations;

public static class PlateScheduleServiceCollectionExtensions
{
    public static IServiceCollection AddPlateSchedule(this IServiceCollection services)
    {
        services.AddSingleton<IPlateProgressService, PlateProgressService>();
        return services;
    }
}
