/*
 * Base for tasks bound to one plate, adding the IsRetrievingFromTc and IsAutomaticSealerUsed flags
 * and a plate summary for ToString.
 */
using Flash.DataModel.Plates;

namespace Flash.DataModel.Tasks
{
    public abstract class TaskWithPlateBase : TaskBase
    {
        protected TaskWithPlateBase(IPlateInfo plateInfo)
        {
            PlateInfo = plateInfo;
        }

        public IPlateInfo PlateInfo { get; }

        public bool IsRetrievingFromTc { get; set; }

        public bool IsAutomaticSealerUsed { get; set; }

        public override string ToString()
        {
            // Needs a non-null PlateInfo; a missing MicroplateReference prints an empty plate
            // type.
            return
                $"{nameof(TaskWithPlateBase)}, barcode={PlateInfo.Barcode}, state= {State} plate_type={PlateInfo.MicroplateReference?.PlateType}";
        }
    }
}
