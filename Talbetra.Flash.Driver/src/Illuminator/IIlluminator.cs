using Talbetra.Flash.Driver.Diagnostics;

namespace Talbetra.Flash.Driver.Illuminator;

/// <summary>
/// An LED: the imager's hi-power light source or a drawer's RGB status LED.
/// </summary>
public interface IIlluminator : IDevice
{
    LedColor Color { get; set; }

    void ClearFaults();

    DiagnosticInfo GetDiagnosticInfo();

    /// <summary>
    /// Applied power (current) in amperes.
    /// </summary>
    double GetPower();

    double GetPowerPercentage();

    void SelfTest();

    void SetPowerPercentage(double targetPower, bool ignoreMaxCurrentLimitation = false);
}
