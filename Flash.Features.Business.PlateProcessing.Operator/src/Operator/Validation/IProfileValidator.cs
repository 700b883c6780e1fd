using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.DataModel.RunSteps;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator.Validation;

/// <summary>
/// Checks that the instrument can run a run step on a plate of the given definition.
/// </summary>
public interface IProfileValidator
{
    ServiceResponseCode Validate(RunStepBase runStep, IMicroplateReference microplateReference);
}
