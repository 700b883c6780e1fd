using Flash.Storages.PlateStore.Abstractions;
using Flash.Storages.PlateStore.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Storages.Registrations;

public static class PlateStoreServiceCollectionExtensions
{
    /// <summary>
    /// The plate store: notifier of plate changes, the barcodes tracker and the plate info repository (its message handler is registered by AddMessaging).
    /// </summary>
    public static IServiceCollection AddPlateStore(this IServiceCollection services)
    {
        services.AddSingleton<IFlashPlateUpdateNotifier, FlashPlateUpdateNotifier>();
        services.AddSingleton<IBarcodesTracker, BarcodesTracker>();
        services.AddSingleton<IFlashPlateInfoRepository, FlashPlateInfoRepository>();
        return services;
    }
}
