using Microsoft.AspNetCore.SignalR;

namespace Flash.Infrastructure.SignalRMessaging;

/// <summary>
/// The hub the UI connects to; it counts the connected clients.
/// </summary>
public class FlashHub : Hub
{
    private readonly SignalRConnectionVerifier _connectionVerifier;

    public FlashHub(SignalRConnectionVerifier connectionVerifier)
    {
        _connectionVerifier = connectionVerifier;
    }

    public override Task OnConnectedAsync()
    {
        _connectionVerifier.ClientConnected();
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        _connectionVerifier.ClientDisconnected();
        return base.OnDisconnectedAsync(exception);
    }
}
