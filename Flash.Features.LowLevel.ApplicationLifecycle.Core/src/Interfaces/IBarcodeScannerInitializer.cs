namespace Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;

public interface IBarcodeScannerInitializer
{
    void PerformInitialization();
}
