namespace Talbetra.Flash.Driver.Diagnostics;

public class MotorDiagnosticInfo : DeviceDiagnosticInfo
{
    public string HomeStatus { get; set; }

    public double HomeFlagPosition { get; set; }

    public double HomePosition { get; set; }

    public double PositionAfterHome { get; set; }

    public double EncoderPositionAfterHome { get; set; }

    public string BoardTemperatureInfo { get; set; }

    public string MotorStatus { get; set; }

    public string MotorError { get; set; }
}
