using Flash.Configuration;
using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions.Models;
using Microsoft.AspNetCore.SignalR;
using Talbetra.Flash.Common.Logger;

namespace Flash.Infrastructure.SignalRMessaging;

/// <summary>
/// Sends each message to every connected client under <see cref="Constants.SIGNALR_MESSAGE_NAME"/>.
/// </summary>
public class SignalRMessageSender : ISignalRMessageSender
{
    private readonly IHubContext<FlashHub> _hubContext;
    private readonly ICSWLogger _logger;

    public SignalRMessageSender(IHubContext<FlashHub> hubContext, ICSWLogger logger)
    {
        _hubContext = hubContext;
        _logger = logger;
    }

    public void Send<T>(PayloadMessage<T> message)
    {
        _hubContext.Clients.All.SendAsync(Constants.SIGNALR_MESSAGE_NAME, message).ContinueWith(
            t => _logger.LogError($"SignalR message {message.Name} not sent", t.Exception),
            TaskContinuationOptions.OnlyOnFaulted);
    }
}
