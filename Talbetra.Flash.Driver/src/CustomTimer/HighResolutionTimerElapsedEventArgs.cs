using System;

namespace Talbetra.Flash.Driver.CustomTimer;

public class HighResolutionTimerElapsedEventArgs : EventArgs
{
    public HighResolutionTimerElapsedEventArgs(double delay)
    {
        Delay = delay;
    }

    /// <summary>
    /// Milliseconds the event was raised later than planned.
    /// </summary>
    public double Delay { get; }
}
