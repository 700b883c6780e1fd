using Flash.Module.Hand;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;

public interface IHandInitializer
{
    IHandModule Module { get; }

    void PerformInitialization();

    void SetInitializationError();
}
