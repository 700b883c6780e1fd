using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.FirmwareUpdate.Registrations;

public static class FirmwareUpdateServiceCollectionExtensions
{
    /// <summary>
    /// No file of the program uses this feature's services: the firmware is checked at start by the application
    /// lifecycle's initialize operator, with the driver's compatibility checker (ConfigureFlashDriverServices).
    /// </summary>
    public static IServiceCollection AddFirmwareUpdate(this IServiceCollection services) => services;
}
