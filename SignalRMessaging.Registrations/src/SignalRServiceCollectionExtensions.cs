using Flash.Infrastructure.SignalRMessaging;
using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;

namespace SignalRMessaging.Registrations;

public static class SignalRServiceCollectionExtensions
{
    /// <summary>Path of the hub the UI connects to.</summary>
    public const string HUB_PATH = "/hub";

    /// <summary>
    /// SignalR (Newtonsoft.Json protocol, as the rest of the API; keep-alive from ApplicationSettings), the message
    /// sender and the connection check.
    /// </summary>
    public static IServiceCollection AddSignalServices(this IServiceCollection services)
    {
        services.AddSignalR().AddNewtonsoftJsonProtocol();
        services.AddOptions<HubOptions>().Configure<ICacheService>((options, cache) => options.KeepAliveInterval =
            TimeSpan.FromSeconds(cache.GetApplicationSettingsConfigJson().ControlSoftwareSettings.SignalRKeepAliveInSeconds));
        services.AddSingleton<SignalRConnectionVerifier>();
        services.AddSingleton<ISignalRConnectionVerifier>(sp => sp.GetRequiredService<SignalRConnectionVerifier>());
        services.AddSingleton<ISignalRMessageSender, SignalRMessageSender>();
        return services;
    }

    /// <summary>
    /// Maps the hub at <see cref="HUB_PATH"/>.
    /// </summary>
    public static IApplicationBuilder UseSignalR(this IApplicationBuilder app)
    {
        return app.UseEndpoints(endpoints => endpoints.MapHub<FlashHub>(HUB_PATH));
    }
}
