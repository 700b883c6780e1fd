using Flash.Module.Drawer;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;

public interface IDrawerInitializer
{
    IDrawerModule[] Modules { get; }

    void PerformInitialization(IDrawerModule drawer);

    void SetInitializationError();

    void UpdateDrawerLight();
}
