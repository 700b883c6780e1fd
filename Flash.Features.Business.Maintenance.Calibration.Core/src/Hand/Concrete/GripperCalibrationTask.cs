using System.Collections.Generic;
using Flash.Configuration.Sequence;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Storages.Cache.Abstractions;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand.Concrete;

/// <summary>
/// Teaching of the hand at one plate position (a drawer slot, the primer roller or a thermocycler). The target
/// names the hand sequences taught (StoreToDrawer1Slot1, ...) and the teaching settings (TeachDrawer1Slot1, ...).
/// </summary>
public class GripperCalibrationTask : TaskBase
{
    public GripperCalibrationTask(PlatePosition targetCalibration)
    {
        TargetCalibration = targetCalibration;
        SequenceSuffix = targetCalibration switch
        {
            PlatePositionAtDrawer atDrawer => $"Drawer{atDrawer.Module.ID + 1}Slot{atDrawer.DrawerSlot + 1}",
            { Module.ModuleType: ModuleType.Cycler } => $"Cycler{targetCalibration.Module.ID + 1}",
            _ => "PrimerRoller"
        };
    }

    public PlatePosition TargetCalibration { get; }

    /// <summary>
    /// Suffix of the hand sequences taught at the target.
    /// </summary>
    public string SequenceSuffix { get; }

    /// <summary>
    /// Name of the target's teaching settings.
    /// </summary>
    public string TargetName => "Teach" + SequenceSuffix;

    /// <summary>
    /// The taught hand sequences; null until the teaching completed.
    /// </summary>
    public IDictionary<SequenceCacheKey, ModuleSequence>? Sequences { get; set; }
}
