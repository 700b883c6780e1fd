/*
 * Waiting behind IDelayer: an async delay that returns normally when cancelled, and a blocking
 * sleep.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Flash.Utils.Time
{
    public sealed class Delayer : IDelayer
    {
        public async Task DelayAsync(TimeSpan duration, CancellationToken cancellationToken)
        {
            try
            {
                // Cancellation is swallowed, so a caller must check the token to tell a finished
                // delay from an early stop.
                await Task.Delay(duration, cancellationToken);
            }
            catch (TaskCanceledException)
            {
            }
        }

        public void ThreadSleep(int millisecondsTimeout)
        {
            Thread.Sleep(millisecondsTimeout);
        }
    }
}
