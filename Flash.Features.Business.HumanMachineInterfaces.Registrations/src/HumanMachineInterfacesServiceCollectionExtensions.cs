using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.HumanMachineInterfaces.Registrations;

public static class HumanMachineInterfacesServiceCollectionExtensions
{
    /// <summary>
    /// The audio and LED request handlers are MediatR handlers, registered by AddMessaging's assembly scan;
    /// nothing else to add.
    /// </summary>
    public static IServiceCollection AddHumanComputerInterfaces(this IServiceCollection services)
    {
        return services;
    }
}
