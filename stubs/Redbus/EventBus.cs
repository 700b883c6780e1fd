// Stands in for Redbus (in-process event bus), which NuGet does not serve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Redbus.Events;
using Redbus.Interfaces;

namespace Redbus
{
    /// <summary>
    ///     Delivers each published event to the subscribers of its type (and of its base types),
    ///     on the publisher's thread for Publish and on the thread pool for PublishAsync.
    /// </summary>
    public class EventBus : IEventBus
    {
        private readonly IEventBusConfiguration _configuration;
        private readonly object _lock = new object();
        private readonly List<(SubscriptionToken Token, Action<EventBase> Action)> _subscriptions = new();

        public EventBus(IEventBusConfiguration configuration)
        {
            _configuration = configuration ?? EventBusConfiguration.Default;
        }

        public SubscriptionToken Subscribe<TEvent>(Action<TEvent> action) where TEvent : EventBase
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var token = new SubscriptionToken(typeof(TEvent));
            lock (_lock)
            {
                _subscriptions.Add((token, e => action((TEvent)e)));
            }

            return token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Token.Token == token.Token);
            }
        }

        public void Publish<TEvent>(TEvent eventItem) where TEvent : EventBase
        {
            if (eventItem == null)
            {
                throw new ArgumentNullException(nameof(eventItem));
            }

            List<Action<EventBase>> receivers;
            lock (_lock)
            {
                receivers = _subscriptions.Where(s => s.Token.EventItemType.IsInstanceOfType(eventItem))
                                          .Select(s => s.Action)
                                          .ToList();
            }

            foreach (var receiver in receivers)
            {
                try
                {
                    receiver(eventItem);
                }
                catch (Exception)
                {
                    if (_configuration.ThrowSubscriberException)
                    {
                        throw;
                    }
                }
            }
        }

        public Task PublishAsync<TEvent>(TEvent eventItem) where TEvent : EventBase
        {
            return Task.Run(() => Publish(eventItem));
        }
    }
}
