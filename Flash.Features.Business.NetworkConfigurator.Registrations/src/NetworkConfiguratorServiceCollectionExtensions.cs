using Flash.Features.Business.NetworkConfigurator.Abstractions;
using Flash.Features.Business.NetworkConfigurator.Core;
using Flash.Features.Business.NetworkConfigurator.Core.Netplan;
using Flash.Features.Business.NetworkConfigurator.Core.Network;
using Flash.Features.Business.NetworkConfigurator.Core.Network.Status;
using Flash.Features.Business.NetworkConfigurator.Core.Network.Validators;
using Flash.Features.Business.NetworkConfigurator.Core.Notifiers;
using FluentValidation;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.NetworkConfigurator.Registrations;

public static class NetworkConfiguratorServiceCollectionExtensions
{
    /// <summary>
    /// The network configurator: the primary LAN interface's settings (read from the system, followed on
    /// network changes) and their change through netplan.
    /// </summary>
    public static IServiceCollection AddNetworkConfigurator(this IServiceCollection services)
    {
        services.AddSingleton<INetworkService, NetworkService>();
        services.AddSingleton<ILanUtility, LanUtility>();
        services.AddSingleton<INetplan, Netplan>();
        services.AddSingleton<INetworkConnectionNotifier, NetworkConnectionNotifier>();
        services.AddSingleton<IPrimaryNetworkInterfaceResolver, PrimaryNetworkInterfaceResolver>();
        services.AddSingleton<INetworkInterfaceStateController, NetworkInterfaceStateController>();
        services.AddSingleton<INetInterfaceStatusProvider, NetInterfaceStatusProvider>();
        services.AddSingleton<IValidator<LanIpInfo>, LanIpInfoValidator>();

        return services;
    }

    /// <summary>
    /// Starts the network service: reads the primary interface and follows network changes.
    /// </summary>
    public static IApplicationBuilder InitializeInstrumentNetwork(this IApplicationBuilder app)
    {
        app.ApplicationServices.GetRequiredService<INetworkService>().EnableOnce();
        return app;
    }
}
