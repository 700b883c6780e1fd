using System.Threading.Tasks;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;

public interface IApplicationInitializer
{
    /// <summary>Initializes the instrument's modules and starts the workers, at program start.</summary>
    Task InitializeAsync();
}
