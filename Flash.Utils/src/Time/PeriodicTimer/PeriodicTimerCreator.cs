/*
 * Factory that builds a PeriodicTimerWrapper ticking every periodInSecond seconds.
 */
using System;

namespace Flash.Utils.Time.PeriodicTimer
{
    public class PeriodicTimerCreator : IPeriodicTimerCreator
    {
        public PeriodicTimerWrapper CreateTimer(int periodInSecond)
        {
            return new PeriodicTimerWrapper(TimeSpan.FromSeconds(periodInSecond));
        }
    }
}
