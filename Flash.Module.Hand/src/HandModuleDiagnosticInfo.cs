/*
 * Diagnostic snapshot for the hand module, holding the gripper, hand arm and plate-sensor
 * readings.
 */
using Talbetra.Flash.Driver.Diagnostics;

namespace Flash.Module.Hand
{
    public class HandModuleDiagnosticInfo : DiagnosticInfo
    {
        public ArmDiagnosticInfo Gripper { get; set; }

        public ArmDiagnosticInfo HandArm { get; set; }
        public SensorDiagnosticInfo PlateDetectionSensor { get; set; }
    }
}
