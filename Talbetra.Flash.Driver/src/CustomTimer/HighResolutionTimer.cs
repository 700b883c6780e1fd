using System;
using System.Diagnostics;
using System.Threading;

namespace Talbetra.Flash.Driver.CustomTimer;

/// <summary>
/// Periodic timer on its own thread with millisecond resolution. <see cref="Elapsed"/> is raised every
/// <see cref="Interval"/> milliseconds on that thread until <see cref="Stop"/> is called; a handler may stop
/// the timer itself.
/// </summary>
public class HighResolutionTimer
{
    private readonly object _sync = new();
    private double _interval;
    private Thread _thread;
    private ManualResetEventSlim _stopSignal;

    public HighResolutionTimer() : this(1)
    {
    }

    public HighResolutionTimer(double interval)
    {
        Interval = interval;
    }

    public event EventHandler<HighResolutionTimerElapsedEventArgs> Elapsed;

    /// <summary>
    /// Period in milliseconds.
    /// </summary>
    public double Interval
    {
        get => _interval;
        set
        {
            if (value <= 0 || double.IsNaN(value))
                throw new ArgumentOutOfRangeException(nameof(value), value, "The interval must be positive.");
            _interval = value;
        }
    }

    public bool IsRunning { get; private set; }

    public void Start()
    {
        lock (_sync)
        {
            if (IsRunning)
                return;

            IsRunning = true;
            _stopSignal = new ManualResetEventSlim(false);
            var stopSignal = _stopSignal;
            _thread = new Thread(() => Run(stopSignal)) { IsBackground = true, Name = nameof(HighResolutionTimer), Priority = ThreadPriority.Highest };
            _thread.Start();
        }
    }

    /// <summary>
    /// Stops the timer; with <paramref name="joinThread"/> waits for the timer thread to end, unless called on it.
    /// </summary>
    public void Stop(bool joinThread = true)
    {
        Thread thread;
        lock (_sync)
        {
            IsRunning = false;
            thread = _thread;
            _thread = null;
            _stopSignal?.Set();
        }

        if (joinThread && thread != null && thread != Thread.CurrentThread)
            thread.Join();
    }

    private void Run(ManualResetEventSlim stopSignal)
    {
        var stopwatch = Stopwatch.StartNew();
        var next = Interval;

        while (IsRunning && _thread == Thread.CurrentThread)
        {
            var remaining = next - stopwatch.Elapsed.TotalMilliseconds;
            if (remaining > 0)
            {
                stopSignal.Wait(TimeSpan.FromMilliseconds(remaining));
                continue;
            }

            if (!IsRunning || _thread != Thread.CurrentThread)
                break;

            var now = stopwatch.Elapsed.TotalMilliseconds;
            Elapsed?.Invoke(this, new HighResolutionTimerElapsedEventArgs(now - next));

            next += Interval;
            if (next < now)
                next = now + Interval;
        }
    }
}
