using System;

namespace Flash.Utils.Time
{
    public interface ISystemClock
    {
        DateTime UtcNow { get; }
    }
}
