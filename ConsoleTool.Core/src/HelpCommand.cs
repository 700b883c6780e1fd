namespace ConsoleTool.Core;

using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Interfaces;

/// <summary>
///     Prints the usage: the arguments the tool routes and the commands they run.
/// </summary>
public class HelpCommand : ICommand
{
    private readonly IRoutingProvider _routingProvider;

    public HelpCommand(IRoutingProvider routingProvider)
    {
        _routingProvider = routingProvider;
    }

    public Task ExecuteAsync()
    {
        var toolName = Assembly.GetEntryAssembly()?.GetName().Name;
        Console.WriteLine($"Usage: {toolName} [argument] [--Name value | Name=value ...]");
        Console.WriteLine("Arguments:");
        foreach (var route in _routingProvider.Routes.OrderBy(r => r.Key, StringComparer.Ordinal))
        {
            var argument = route.Key.Length == 0 ? "(none)" : route.Key;
            Console.WriteLine($"  {argument,-10} {route.Value.Name.Replace("Command", string.Empty)}");
        }

        Console.WriteLine("Named values override the settings file's top-level values, e.g. --ConfigPath <folder>.");
        return Task.CompletedTask;
    }
}
