// Stands in for Redbus (in-process event bus), which NuGet does not serve.
namespace Redbus.Interfaces
{
    public interface IEventBusConfiguration
    {
        /// <summary>
        ///     Whether an exception thrown by a subscriber reaches the publisher.
        /// </summary>
        bool ThrowSubscriberException { get; }
    }
}
