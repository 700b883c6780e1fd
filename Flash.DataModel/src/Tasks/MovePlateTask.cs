/*
 * Describes a plate move. By default it is a ReturnPlate move with the normal unclamp and no cover
 * lid request; all three options are fixed at construction.
 */
using Flash.DataModel.Plates;

namespace Flash.DataModel.Tasks
{
    public sealed class MovePlateTask : TaskWithPlateBase
    {
        public MovePlateTask(IPlateInfo plateInfo, ReturnTaskType type = ReturnTaskType.ReturnPlate,
            bool useAlternativeUnclamp = false, bool isCoverLidRequested = false)
            : base(plateInfo)
        {
            Type = type;
            UseAlternativeUnclamp = useAlternativeUnclamp;
            IsCoverLidRequested = isCoverLidRequested;
        }

        public ReturnTaskType Type { get; }
        public bool UseAlternativeUnclamp { get; }
        public bool IsCoverLidRequested { get; }

        public override string ToString()
        {
            // Prints only the move type, not the plate summary from the base class.
            return $"Type: {Type}";
        }
    }
}
