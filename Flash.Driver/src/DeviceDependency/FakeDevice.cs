using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InstrumentInterface;

namespace Flash.Driver.DeviceDependency;

/// <summary>
/// State of one firmware node behind <see cref="FakeInstrumentFunction"/>: motor position and configuration,
/// LED, outputs, parameters, sensors and cycler zones, and the one operation (move or ramp) it runs.
/// </summary>
internal class FakeDevice
{
    public const float AmbientTemperature = 25f;
    private const int UpdateMilliseconds = 5;

    private readonly object _sync = new();
    private readonly float[] _zoneTemperatures = Enumerable.Repeat(AmbientTemperature, 6).ToArray();
    private CancellationTokenSource _operation;
    private Segment _segment;
    private double _segmentStart;
    private Stopwatch _segmentClock;
    private double _position;

    public FakeDevice(eDevice device)
    {
        SerialNumber = $"FAKE{(ushort)device:D4}";
    }

    public string SerialNumber { get; set; }

    public SetMotorConfigurationData Configuration { get; set; }

    public bool Homed { get; set; }

    public eMotorError MotorError { get; set; }

    public eDigitalPowerOutputStatus PowerOutput { get; set; }

    public float LedCurrent { get; set; }

    public bool PlatePresent { get; set; }

    public bool CyclerEnabled { get; set; }

    public bool MaintenanceRunning { get; set; }

    public uint CyclerDutyMinutes { get; set; }

    public uint TemperatureChanges { get; set; }

    public ConcurrentDictionary<ushort, uint> Parameters { get; } = new();

    public ConcurrentDictionary<byte, uint> DriverRegisters { get; } = new();

    public ConcurrentDictionary<byte, (byte, byte, byte)> VisualStatus { get; } = new();

    public bool IsMoving
    {
        get { lock (_sync) return _operation != null; }
    }

    public bool IsHoming { get; private set; }

    public float[] ZoneTemperatures
    {
        get { lock (_sync) return (float[])_zoneTemperatures.Clone(); }
    }

    /// <summary>
    /// Position in steps, on the way while a move runs.
    /// </summary>
    public double CurrentPosition
    {
        get
        {
            lock (_sync)
            {
                if (_segmentClock == null)
                    return _position;

                var distance = _segment.Target - _segmentStart;
                return _segmentStart + Math.Sign(distance) * _segment.Covered(distance, _segmentClock.Elapsed.TotalSeconds);
            }
        }
    }

    public CancellationToken BeginOperation(bool homing)
    {
        lock (_sync)
        {
            _operation = new CancellationTokenSource();
            IsHoming = homing;
            return _operation.Token;
        }
    }

    /// <summary>
    /// Ends the operation and returns the position where the motor stands.
    /// </summary>
    public double EndOperation()
    {
        lock (_sync)
        {
            _operation = null;
            IsHoming = false;
            return _position;
        }
    }

    public void CancelOperation()
    {
        lock (_sync)
        {
            _operation?.Cancel();
        }
    }

    /// <summary>
    /// A power cycle: homing, configuration, LED current and cycler power are gone; the axis stays where it is.
    /// </summary>
    public void Restart()
    {
        lock (_sync)
        {
            Homed = false;
            Configuration = null;
            LedCurrent = 0;
            CyclerEnabled = false;
            MotorError = 0;
        }
    }

    /// <summary>
    /// Runs one leg in real time; false when it was aborted (the motor then stands where it was).
    /// </summary>
    public async Task<bool> MoveAsync(Segment segment, CancellationToken token)
    {
        double duration;
        lock (_sync)
        {
            _segment = segment;
            _segmentStart = _position;
            _segmentClock = Stopwatch.StartNew();
            duration = segment.Duration(segment.Target - _segmentStart);
        }

        var completed = await RunFor(duration, token);
        var position = CurrentPosition;
        lock (_sync)
        {
            _position = completed ? segment.Target : position;
            _segmentClock = null;
        }

        return completed;
    }

    /// <summary>
    /// Brings every zone linearly to its target with <paramref name="rampRate"/> °C/s; false when aborted.
    /// </summary>
    public async Task<bool> RampAsync(float[] targets, float rampRate, CancellationToken token)
    {
        var start = ZoneTemperatures;
        var duration = targets.Select((t, i) => Math.Abs(t - start[i])).Max() / rampRate;
        var clock = Stopwatch.StartNew();

        while (clock.Elapsed.TotalSeconds < duration)
        {
            if (!await RunFor(Math.Min(0.05, duration - clock.Elapsed.TotalSeconds), token))
                return false;

            var part = Math.Min(1, clock.Elapsed.TotalSeconds / duration);
            lock (_sync)
            {
                for (var i = 0; i < _zoneTemperatures.Length; i++)
                    _zoneTemperatures[i] = (float)(start[i] + (targets[i] - start[i]) * part);
            }
        }

        lock (_sync)
        {
            Array.Copy(targets, _zoneTemperatures, _zoneTemperatures.Length);
            CyclerDutyMinutes += (uint)Math.Ceiling(duration / 60);
        }

        return true;
    }

    private static async Task<bool> RunFor(double seconds, CancellationToken token)
    {
        var clock = Stopwatch.StartNew();
        try
        {
            while (clock.Elapsed.TotalSeconds < seconds)
                await Task.Delay(TimeSpan.FromMilliseconds(Math.Min(UpdateMilliseconds, Math.Max(1, (seconds - clock.Elapsed.TotalSeconds) * 1000))), token);
            return true;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }
}
