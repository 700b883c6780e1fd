/*
 * Carries diagnostic snapshots of the module's plunger, pressure arm and roller arm, plus its
 * plate detection sensor.
 */
using Talbetra.Flash.Driver.Diagnostics;

namespace Flash.Module.PrimerRoller;

public class PrimerRollerModuleDiagnosticInfo : DiagnosticInfo
{
    public ArmDiagnosticInfo Plunger { get; set; }

    public ArmDiagnosticInfo PressureArm { get; set; }

    public ArmDiagnosticInfo Roller { get; set; }

    public SensorDiagnosticInfo PlateDetectionSensor { get; set; }
}
