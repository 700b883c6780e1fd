using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Operator;

/// <summary>
/// The maintenance commands in progress, by command type and key.
/// </summary>
public class MaintenanceCommandContainer : IMaintenanceCommandContainer
{
    private readonly ConcurrentDictionary<(Type, string), object> _commands = new();

    public T? GetCommand<T>(string? key = null) where T : class =>
        _commands.TryGetValue((typeof(T), key ?? string.Empty), out var command) ? command as T : null;

    public void SetCommand<T>(T command, string? key = null) where T : class =>
        _commands[(typeof(T), key ?? string.Empty)] = command;

    public void AbandonCommand<T>(string? key = null) where T : class =>
        _commands.TryRemove((typeof(T), key ?? string.Empty), out _);

    public bool HasCommand(string commandName, string? key = null) =>
        _commands.Keys.Any(k => k.Item1.Name == commandName && k.Item2 == (key ?? string.Empty));
}
