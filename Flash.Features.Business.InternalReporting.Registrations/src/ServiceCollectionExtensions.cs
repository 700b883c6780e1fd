using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Features.Business.InternalReporting.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.InternalReporting.Registrations;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddInternalReportingServices(this IServiceCollection services)
    {
        services.AddSingleton<IImageTransferManager, ImageTransferManager>();
        services.AddSingleton<IGripperCalibrationProgressNotifier, GripperCalibrationProgressNotifier>();
        services.AddSingleton<IFlashErrorNotification, FlashErrorNotification>();
        services.AddSingleton<IFlashDeviceInfoCreator, FlashDeviceInfoCreator>();
        return services;
    }
}
