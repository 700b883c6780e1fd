using System;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Illuminator;

namespace Flash.Driver.Illuminator;

/// <summary>
/// Simulated hi-power LED of the imager: the relative power maps linearly onto the current range of the
/// light source setting, like <see cref="TeldedexHiPowerLED"/> does, and the current is kept instead of driven.
/// </summary>
public class HiPowerLedSimulator : IIlluminator, ISimulatedDevice
{
    private readonly IlluminatorSetting _setting;
    private readonly ICSWLogger _logger;
    private readonly object _lock = new();
    private double _current;

    public HiPowerLedSimulator(IlluminatorSetting setting, ICSWLogger logger)
    {
        _setting = setting;
        _logger = logger;
        _current = Power.MinCurrent;
    }

    public bool IsSimulatedDevice => true;

    public LedColor Color
    {
        get => throw new NotSupportedException("this device does not support color");
        set => throw new NotSupportedException("this device does not support color");
    }

    private LightSourcePowerSetting Power => _setting.LightSource.Power;

    public override string ToString()
    {
        return _setting.Name ?? base.ToString();
    }

    public void Initialize()
    {
        _logger.LogInfo($"{this}, Initialize");
        SetPowerPercentage(0);
    }

    public void Shutdown()
    {
        _logger.LogInfo($"{this}, Shutdown");
        SetPowerPercentage(0);
    }

    public void ClearFaults()
    {
    }

    public void SelfTest()
    {
        _logger.LogInfo($"{this}, SelfTest");
    }

    public DiagnosticInfo GetDiagnosticInfo()
    {
        var current = GetPower();
        return new HiPowerLedDiagnosticInfo
        {
            Identifier = _setting.Name,
            CurrentInfo = $"Normal ({current:F2} A)",
            PowerOutputInfo = $"OK ({current} A)",
            TemperatureInfo = "Normal (30.00°C)",
            ExternalPowerInfo = "NOT SET"
        };
    }

    /// <summary>
    /// Applied current in amperes.
    /// </summary>
    public double GetPower()
    {
        lock (_lock)
            return _current;
    }

    public double GetPowerPercentage()
    {
        var range = Math.Abs(Power.MaxCurrent - Power.MinCurrent);
        return (GetPower() - Power.MinCurrent) / range * 100;
    }

    /// <summary>
    /// Sets the power in percent of the current range; kept within the relative power limits of the setting
    /// unless <paramref name="ignoreMaxCurrentLimitation"/>.
    /// </summary>
    public void SetPowerPercentage(double targetPower, bool ignoreMaxCurrentLimitation = false)
    {
        if (!ignoreMaxCurrentLimitation)
            targetPower = Math.Clamp(targetPower, Power.MinRelativePower, Power.MaxRelativePower);

        var range = Math.Abs(Power.MaxCurrent - Power.MinCurrent);
        lock (_lock)
            _current = Power.MinCurrent + targetPower / 100 * range;

        _logger.LogInfo($"{this}, Set relative to {targetPower}% = {_current} A");
    }
}
