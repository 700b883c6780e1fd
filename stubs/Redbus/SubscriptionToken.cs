// Stands in for Redbus (in-process event bus), which NuGet does not serve.
using System;

namespace Redbus
{
    /// <summary>
    ///     Returned by Subscribe; hand it to Unsubscribe to stop receiving.
    /// </summary>
    public class SubscriptionToken
    {
        public SubscriptionToken(Type eventItemType)
        {
            Token = Guid.NewGuid();
            EventItemType = eventItemType;
        }

        public Guid Token { get; }

        public Type EventItemType { get; }
    }
}
