using System;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Illuminator;

namespace Flash.Driver.Illuminator;

/// <summary>
/// Simulated RGB status LED of a drawer slot: keeps the colour and the brightness it is given.
/// </summary>
public class HmiLEDSimulator : IIlluminator, ISimulatedDevice
{
    private readonly IlluminatorSetting _setting;
    private readonly ICSWLogger _logger;
    private LedColor _color;
    private double _powerPercentage = 100;

    public HmiLEDSimulator(IlluminatorSetting setting, ICSWLogger logger)
    {
        _setting = setting;
        _logger = logger;
    }

    public bool IsSimulatedDevice => true;

    public LedColor Color
    {
        get => _color;
        set
        {
            _color = value;
            _logger.LogDebug($"{this}, Color={value}");
        }
    }

    public override string ToString()
    {
        return _setting.Name ?? base.ToString();
    }

    public void Initialize()
    {
        Color = LedColor.FromArgb(0, 0, 0);
    }

    public void Shutdown()
    {
        Color = LedColor.FromArgb(0, 0, 0);
    }

    public void ClearFaults()
    {
    }

    public void SelfTest()
    {
    }

    public DiagnosticInfo GetDiagnosticInfo()
    {
        return new DeviceDiagnosticInfo { Identifier = _setting.Name, ExternalPowerInfo = "NOT SET" };
    }

    /// <summary>
    /// An HMI LED has no current to report: its brightness as a fraction.
    /// </summary>
    public double GetPower() => _powerPercentage / 100;

    public double GetPowerPercentage() => _powerPercentage;

    public void SetPowerPercentage(double targetPower, bool ignoreMaxCurrentLimitation = false)
    {
        _powerPercentage = Math.Clamp(targetPower, 0, 100);
    }
}
