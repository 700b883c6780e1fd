// Stands in for Redbus (in-process event bus), which NuGet does not serve.
namespace Redbus.Events
{
    /// <summary>
    ///     Event carrying one value.
    /// </summary>
    public class PayloadEvent<TPayload> : EventBase
    {
        public PayloadEvent(TPayload payload)
        {
            Payload = payload;
        }

        public TPayload Payload { get; }
    }
}
