// Stands in for Redbus (in-process event bus), which NuGet does not serve.
namespace Redbus.Events
{
    public abstract class EventBase
    {
        public object Sender { get; set; }
    }
}
