namespace Flash.Infrastructure.SignalRMessaging.Abstractions;

/// <summary>
/// Tells whether any UI client is connected to the SignalR hub.
/// </summary>
public interface ISignalRConnectionVerifier
{
    bool SignalRIsConnected { get; }
}
