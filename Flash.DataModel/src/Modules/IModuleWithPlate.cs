using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Modules;

/// <summary>
/// A module that can hold a plate and tell whether it does.
/// </summary>
public interface IModuleWithPlate : IModule
{
    bool HasPlate();

    bool? HasPlate(out ServiceResponseCode resultCode);
}
