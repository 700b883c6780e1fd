using Talbetra.Flash.Driver.Sensor;

namespace Talbetra.Flash.Driver.Diagnostics;

public class SensorDiagnosticInfo : DeviceDiagnosticInfo
{
    public bool PlateDetected { get; set; }

    public RgbLevel PlateRgb { get; set; }
}
