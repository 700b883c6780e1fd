using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Generic.HomeModuleCommand
{
    public class HomeModuleTask : TaskBase
    {
    }
}
