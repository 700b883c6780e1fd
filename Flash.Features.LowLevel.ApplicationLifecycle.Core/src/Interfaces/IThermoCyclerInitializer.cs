using Flash.Module.Thermocycler;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;

public interface IThermoCyclerInitializer
{
    ITCModule[] Modules { get; }

    void PerformInitialization(ITCModule thermoCycler);

    void SetInitializationError();
}
