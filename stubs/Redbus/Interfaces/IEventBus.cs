// Stands in for Redbus (in-process event bus), which NuGet does not serve.
using System;
using System.Threading.Tasks;
using Redbus.Events;

namespace Redbus.Interfaces
{
    public interface IEventBus
    {
        SubscriptionToken Subscribe<TEvent>(Action<TEvent> action) where TEvent : EventBase;

        void Unsubscribe(SubscriptionToken token);

        void Publish<TEvent>(TEvent eventItem) where TEvent : EventBase;

        Task PublishAsync<TEvent>(TEvent eventItem) where TEvent : EventBase;
    }
}
