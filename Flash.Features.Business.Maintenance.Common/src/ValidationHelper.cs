using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;

namespace Flash.Features.Business.Maintenance.Common;

/// <summary>
/// Checks that the modules a maintenance action needs carry no fault.
/// </summary>
public static class ValidationHelper
{
    /// <summary>
    /// False with the module's fault code when it is faulted.
    /// </summary>
    public static bool IsModuleHealthy(IModule module, out ServiceResponseCode errorCode)
    {
        if (module.IsFaulted)
        {
            errorCode = module.ErrorCode == ServiceResponseCode.Ok ? ServiceResponseCode.RequiredModuleFaulted : module.ErrorCode;
            return false;
        }

        errorCode = ServiceResponseCode.Ok;
        return true;
    }

    /// <summary>
    /// False with the fault code of the first faulted module.
    /// </summary>
    public static bool AreModulesHealthy(IEnumerable<IModule> modules, out ServiceResponseCode errorCode)
    {
        foreach (var module in modules)
        {
            if (!IsModuleHealthy(module, out errorCode))
            {
                return false;
            }
        }

        errorCode = ServiceResponseCode.Ok;
        return true;
    }
}
