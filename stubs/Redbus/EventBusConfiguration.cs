// Stands in for Redbus (in-process event bus), which NuGet does not serve.
using Redbus.Interfaces;

namespace Redbus
{
    public class EventBusConfiguration : IEventBusConfiguration
    {
        public static readonly EventBusConfiguration Default = new EventBusConfiguration();

        public bool ThrowSubscriberException { get; set; }
    }
}
