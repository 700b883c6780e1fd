/*
 * Event data that pairs a topic string with an untyped payload, both fixed at construction.
 * Receivers must cast Payload to the type they expect.
 */
using System;

namespace Flash.DataModel.EventArguments
{
    public class MessageBusEventArgs : EventArgs
    {
        #region Constructors

        public MessageBusEventArgs(string topic, object payload)
        {
            Topic = topic;
            Payload = payload;
        }

        #endregion Constructors

        #region Properties

        public object Payload { get; }

        public string Topic { get; }

        #endregion Properties
    }
}
