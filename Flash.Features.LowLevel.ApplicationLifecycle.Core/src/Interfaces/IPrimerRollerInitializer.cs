using Flash.Module.PrimerRoller;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;

public interface IPrimerRollerInitializer
{
    IPrimerRollerModule Module { get; }

    void PerformInitialization();

    void SetInitializationError();
}
