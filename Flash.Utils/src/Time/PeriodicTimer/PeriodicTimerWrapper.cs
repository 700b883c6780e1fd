/*
 * Disposable wrapper around System.Threading.PeriodicTimer that hands out its tick waits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Flash.Utils.Time.PeriodicTimer
{
    public class PeriodicTimerWrapper : IDisposable
    {
        private System.Threading.PeriodicTimer? _periodicTimer;

        public PeriodicTimerWrapper(TimeSpan period)
        {
            _periodicTimer = new System.Threading.PeriodicTimer(period);
        }

        public ValueTask<bool> WaitForNextTickAsync(CancellationToken ct)
        {
            return _periodicTimer.WaitForNextTickAsync(ct);
        }

        /// <summary>
        /// Safe to call more than once because the field is nulled after disposal; disposing the
        /// timer makes a pending wait finish with false.
        /// </summary>
        public void Dispose()
        {
            _periodicTimer?.Dispose();
            _periodicTimer = null;
        }
    }
}
