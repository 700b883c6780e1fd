using System;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Core;

/// <summary>
/// Clears a module's fault and homes it (when it can home); succeeds when the module is left without a fault.
/// </summary>
public class ErrorClearingService : IErrorClearingService
{
    private readonly ICSWLogger _logger;

    public ErrorClearingService(ICSWLogger logger)
    {
        _logger = logger;
    }

    public bool ClearErrorsAndHome(IModule module)
    {
        try
        {
            if (module.IsFaulted)
            {
                module.ClearFault();
            }

            if (module is IModuleWithHome moduleWithHome)
            {
                moduleWithHome.Home();
            }
        }
        catch (Exception e)
        {
            _logger.LogException($"Clearing the error of {module.Name} and homing it failed", e);
            return false;
        }

        return !module.IsFaulted;
    }
}
