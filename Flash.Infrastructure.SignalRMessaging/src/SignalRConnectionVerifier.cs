using Flash.Infrastructure.SignalRMessaging.Abstractions;

namespace Flash.Infrastructure.SignalRMessaging;

/// <inheritdoc />
public class SignalRConnectionVerifier : ISignalRConnectionVerifier
{
    private int _connections;

    public bool SignalRIsConnected => Volatile.Read(ref _connections) > 0;

    internal void ClientConnected() => Interlocked.Increment(ref _connections);

    internal void ClientDisconnected() => Interlocked.Decrement(ref _connections);
}
