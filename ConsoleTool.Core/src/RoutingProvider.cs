namespace ConsoleTool.Core;

using System;
using System.Collections.Generic;
using Interfaces;

public class RoutingProvider : IRoutingProvider
{
    private Dictionary<string, Type> _routes = new();

    public IReadOnlyDictionary<string, Type> Routes => _routes;

    public void Initialize(Dictionary<string, Type> routes)
    {
        _routes = new Dictionary<string, Type>(routes, StringComparer.OrdinalIgnoreCase);
    }

    public bool TryGetCommandType(string argument, out Type commandType)
    {
        return _routes.TryGetValue(argument ?? string.Empty, out commandType);
    }
}
