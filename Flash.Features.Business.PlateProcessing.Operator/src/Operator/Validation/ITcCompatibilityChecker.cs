using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Profile;
using Flash.Module.Common;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator.Validation;

public interface ITcCompatibilityChecker
{
    ServiceResponseCode CheckTcModuleCapability(IEnumerable<ThermocycleProfileCycling>? cycles, IModule<TCModuleState> moduleToCheck);
}
