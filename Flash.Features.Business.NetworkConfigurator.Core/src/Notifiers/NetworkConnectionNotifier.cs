/*
 * Publishes network status to connected SignalR clients. Each call sends one message on the
 * NetworkConnectionStatus topic, and its payload holds only an IsNetworkAvailable flag.
 */
using Flash.Features.Business.NetworkConfigurator.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions.Models;

namespace Flash.Features.Business.NetworkConfigurator.Core.Notifiers;

internal class NetworkConnectionNotifier : INetworkConnectionNotifier
{
    /// <summary>
    /// Bus topic for notifying about status of network connection.
    /// </summary>
    private const string NETWORK_CONNECTION_BUS_TOPIC = @"NetworkConnectionStatus";

    private readonly ISignalRMessageSender _sender;

    public NetworkConnectionNotifier(ISignalRMessageSender sender)
    {
        _sender = sender;
    }

    public void NotifyNetworkConnectionStatus(LanInfo lanInfo)
    {
        // A null LanInfo, which NetworkService sends when no primary interface was found, is
        // reported as not available. The flag is read from IsConnectedToNetwork.
        _sender.Send(new PayloadMessage<object>(
                         NETWORK_CONNECTION_BUS_TOPIC,
                         new {
                             IsNetworkAvailable = lanInfo?.IsConnectedToNetwork ?? false
                         }));
    }
}
