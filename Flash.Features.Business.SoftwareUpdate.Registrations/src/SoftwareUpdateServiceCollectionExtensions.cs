using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.SoftwareUpdate.Registrations;

public static class SoftwareUpdateServiceCollectionExtensions
{
    /// <summary>
    /// No file of the program uses this feature's services; its registration has nothing to add.
    /// </summary>
    public static IServiceCollection AddSoftwareUpdate(this IServiceCollection services) => services;
}
