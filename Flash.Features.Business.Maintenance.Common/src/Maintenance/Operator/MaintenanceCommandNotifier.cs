using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions.Models;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Operator;

/// <summary>
/// Pushes maintenance progress to the UI over SignalR, the topic naming the message.
/// </summary>
public class MaintenanceCommandNotifier : IMaintenanceCommandNotifier
{
    private readonly ISignalRMessageSender _signalRMessageSender;

    public MaintenanceCommandNotifier(ISignalRMessageSender signalRMessageSender)
    {
        _signalRMessageSender = signalRMessageSender;
    }

    public void ReportMaintenanceProgress<T>(string topic, T progress) =>
        _signalRMessageSender.Send(new PayloadMessage<T>(topic, progress));
}
