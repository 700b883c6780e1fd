using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Generic.ClamperCommand
{
    public class ClamperTask : TaskBase
    {
        public ClamperTask(bool isClamp)
        {
            IsClamp = isClamp;
        }

        public bool IsClamp { get; }
    }
}
