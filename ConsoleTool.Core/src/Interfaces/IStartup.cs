namespace ConsoleTool.Core.Interfaces;

using Microsoft.Extensions.DependencyInjection;

/// <summary>
///     Registers a tool's services; called once with the configuration read from the settings file.
/// </summary>
public interface IStartup<in TConfig>
{
    void Configure(ServiceCollection serviceCollection, TConfig toolConfiguration);
}
