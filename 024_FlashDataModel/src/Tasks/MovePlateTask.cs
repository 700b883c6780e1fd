using Flash.DataModel.Plates;

namespace Flash.DataModel.Tasks
{
    public sealed class MovePlateTask : TaskWithPlateBase
    {
        public MovePlateTask(IPlateInfo plateInfo, ReturnTaskType type = ReturnTaskType.ReturnPlate,
            bool useAlternativeUnclamp = false)
            : base(plateInfo)
        {
            Type = type;
            UseAlternativeUnclamp = useAlternativeUnclamp;
        }

        public ReturnTaskType Type { get; }
        public bool UseAlternativeUnclamp { get; }

        public override string ToString()
        {
            return $"Type: {Type}";
        }
    }
}
