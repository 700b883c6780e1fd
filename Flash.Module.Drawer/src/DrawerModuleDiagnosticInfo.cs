/*
 * Diagnostic snapshot of a drawer, holding the arm state and a plate-sensor map keyed by slot
 * index.
 */
using System.Collections.Generic;
using Talbetra.Flash.Driver.Diagnostics;

namespace Flash.Module.Drawer
{
    public class DrawerModuleDiagnosticInfo : DiagnosticInfo
    {
        public ArmDiagnosticInfo DrawerArm { get; set; }

        public IDictionary<int, SensorDiagnosticInfo> PlateDetectionSensors { get; set; }
    }
}
