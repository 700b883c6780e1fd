/*
 * Gives the process one shared Redbus event bus, created on the first read of Instance; the
 * private constructor keeps other code from making another.
 */
namespace Talbetra.Flash.Common.Messaging
{
    using Redbus;
    using Redbus.Interfaces;

    public class MessageBus
    {
        private static MessageBus _instance;

        private MessageBus()
        {
            this.EventBus = new EventBus(null);
        } 

        public IEventBus EventBus { get; private set; }

        public static MessageBus Instance
        {
            get
            {
                return _instance ?? (_instance = new MessageBus());
            }
        }
    }
}
