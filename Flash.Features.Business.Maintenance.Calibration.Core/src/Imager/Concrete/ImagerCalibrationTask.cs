/*
 * Carries the plate information for one imager calibration. The command reads the plate's
 * microplate reference and barcode from it through CurrentTask.
 */
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Talbetra.Flash.Driver;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Imager.Concrete
{
    /// <summary>
    /// Task to calibrate the imager module.
    /// </summary>
    public class ImagerCalibrationTask : TaskWithPlateBase
    {
        public ImagerCalibrationTask(IPlateInfo plateInfo)
            : base(plateInfo)
        {
        }
    }
}
