using Flash.DataModel.Modules;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;

/// <summary>
/// Clears the fault of one module and homes it.
/// </summary>
public interface IErrorClearingService
{
    /// <summary>
    /// True when the module's fault is cleared and it homed.
    /// </summary>
    bool ClearErrorsAndHome(IModule module);
}
