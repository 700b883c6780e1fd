/*
 * Announces that NorvoLio is down by publishing a NorvoLioDownEventArgs payload event on the event
 * bus.
 */
using Flash.DataModel.EventArguments;
using Flash.NorvoLio.Client.Dtos;
using Redbus.Events;
using Redbus.Interfaces;

namespace Flash.NorvoLio.Client.Services
{
    public class ServiceStatusNotifier : IServiceStatusNotifier
    {
        private readonly IEventBus _eventBus;

        public ServiceStatusNotifier(IEventBus eventBus)
        {
            _eventBus = eventBus;
        }
        
        public void NotifyNorvoLioIsDown()
        {
            // PublishAsync is not awaited, so the method returns without waiting for subscribers.
            _eventBus.PublishAsync(new PayloadEvent<NorvoLioDownEventArgs>(new NorvoLioDownEventArgs()));
        }
    }
}
