using Flash.Infrastructure.SignalRMessaging.Abstractions.Models;

namespace Flash.Infrastructure.SignalRMessaging.Abstractions;

/// <summary>
/// Pushes messages to the UI clients connected to the SignalR hub.
/// </summary>
public interface ISignalRMessageSender
{
    void Send<T>(PayloadMessage<T> message);
}
