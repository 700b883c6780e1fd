namespace ConsoleTool.Core;

using System;
using Interfaces;
using Microsoft.Extensions.DependencyInjection;

public static class ConsoleAppBuilder
{
    /// <summary>
    ///     Makes a console app whose services <typeparamref name="TStartup"/> registers;
    ///     <paramref name="configureServices"/>, when given, runs after it (e.g. to replace a service).
    /// </summary>
    public static ConsoleApp? Build<TStartup, TConfig>(Action<ServiceCollection>? configureServices)
        where TStartup : IStartup<TConfig>, new()
    {
        return new ConsoleApp(new TStartup(), configureServices);
    }
}
