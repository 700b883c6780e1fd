namespace Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;

public interface IApplicationFinalizer
{
    /// <summary>Makes the program's stop stop the workers and shut the modules down.</summary>
    void RegisterShutdown();
}
