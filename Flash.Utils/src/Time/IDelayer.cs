using System;
using System.Threading;
using System.Threading.Tasks;

namespace Flash.Utils.Time
{
    public interface IDelayer
    {
        Task DelayAsync(TimeSpan duration, CancellationToken cancellationToken);

        void ThreadSleep(int millisecondsTimeout);
    }
}
