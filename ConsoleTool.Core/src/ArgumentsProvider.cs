namespace ConsoleTool.Core;

using System;
using Interfaces;

/// <summary>
///     Named values are given as <c>Name=value</c>, <c>--Name=value</c> or <c>--Name value</c>; a name
///     missing on the command line is read from the settings file's top level.
/// </summary>
public class ArgumentsProvider : IArgumentsProvider
{
    private readonly ConsoleAppContext _context;

    public ArgumentsProvider(ConsoleAppContext context)
    {
        _context = context;
    }

    public string Get(string key)
    {
        var arguments = _context.Arguments;
        for (var i = 0; i < arguments.Length; i++)
        {
            var argument = arguments[i].TrimStart('-');
            var separator = argument.IndexOf('=');
            if (separator > 0 && argument[..separator].Equals(key, StringComparison.OrdinalIgnoreCase))
            {
                return argument[(separator + 1)..];
            }

            if (separator < 0 && arguments[i].StartsWith("--", StringComparison.Ordinal)
                && argument.Equals(key, StringComparison.OrdinalIgnoreCase) && i + 1 < arguments.Length)
            {
                return arguments[i + 1];
            }
        }

        return _context.Settings?[key]?.ToString();
    }
}
