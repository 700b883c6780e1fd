using Redbus.Interfaces;
using Talbetra.Flash.Common.Messaging;

namespace Flash.Infrastructure.Messaging.Abstractions.Deprecated;

/// <summary>
/// The program's one Redbus event bus (older messaging, kept for the events still published on it).
/// It is the same bus as <see cref="MessageBus.Instance"/>.
/// </summary>
public sealed class RedbusMessageBus
{
    private static readonly RedbusMessageBus _instance = new();

    private RedbusMessageBus()
    {
    }

    public static RedbusMessageBus Instance => _instance;

    public IEventBus EventBus => MessageBus.Instance.EventBus;
}
