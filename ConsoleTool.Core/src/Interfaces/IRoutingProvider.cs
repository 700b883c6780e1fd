namespace ConsoleTool.Core.Interfaces;

using System;
using System.Collections.Generic;

/// <summary>
///     Maps the first command-line argument to the command type that handles it; the empty
///     argument is the default command.
/// </summary>
public interface IRoutingProvider
{
    IReadOnlyDictionary<string, Type> Routes { get; }

    void Initialize(Dictionary<string, Type> routes);

    bool TryGetCommandType(string argument, out Type commandType);
}
