using Talbetra.Flash.Driver.Diagnostics;

namespace Flash.Module.Thermocycler
{
    public class TCModuleDiagnosticInfo : DiagnosticInfo
    {
        public ArmDiagnosticInfo Clamper { get; set; }

        public SensorDiagnosticInfo PlateDetectionSensor { get; set; }

        public CyclerDiagnosticInfo Cycler { get; set; }
    }
}
