using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Redbus.Events;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core.Notifiers;

/// <summary>
/// Publishes a changed Suite connection state on the event bus.
/// </summary>
internal class SuiteConnectionNotifier : ISuiteConnectionNotifier
{
    public void NotifySuiteConnectionStatus(SuiteConnectionStatus status) =>
        RedbusMessageBus.Instance.EventBus.Publish(new PayloadEvent<SuiteConnectionStatus>(status));
}
