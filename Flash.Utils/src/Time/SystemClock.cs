/*
 * Gives the current UTC time behind ISystemClock; ProcessLauncher uses it to stamp process start
 * times.
 */
using System;

namespace Flash.Utils.Time
{

    public class SystemClock : ISystemClock
    {
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
