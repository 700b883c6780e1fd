using Flash.DataModel.Modules;

namespace Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;

/// <summary>
/// A module that clamps the plate it holds.
/// </summary>
public interface IModuleWithClamper : IModule
{
    void Clamp();

    void UnClamp();

    bool IsReadyToUnclamp();
}
