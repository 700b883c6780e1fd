using MediatR;

namespace Flash.Infrastructure.Messaging.Abstractions;

/// <summary>
/// Application message bus: notifications go to every <see cref="IMessageHandler{T}"/> of their type,
/// requests to their one handler.
/// </summary>
public interface IMessageBus
{
    /// <summary>Publishes a notification and waits for its handlers.</summary>
    void Publish(INotification message);

    /// <summary>Publishes a notification to its handlers.</summary>
    Task PublishAsync(INotification message);

    /// <summary>Sends a request to its handler.</summary>
    Task PublishRequest(IRequest request);
}
