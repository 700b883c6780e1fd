using Flash.Infrastructure.Messaging;
using Flash.Infrastructure.Messaging.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Infrastructure.Messaging.Registrations;

public static class MessagingServiceCollectionExtensions
{
    /// <summary>
    /// The message bus, and every message handler of the program (found by scanning its assembly).
    /// </summary>
    public static IServiceCollection AddMessaging(this IServiceCollection services)
    {
        // a handler the program registered itself (one instance, subscribed to events) is not added again as transient
        services.AddMediatR(cfg =>
        {
            cfg.RegisterServicesFromAssembly(typeof(MediatorMessageBus).Assembly);
            cfg.TypeEvaluator = type => services.All(d => d.ServiceType != type);
        });
        services.AddSingleton<IMessageBus, MediatorMessageBus>();
        return services;
    }
}
