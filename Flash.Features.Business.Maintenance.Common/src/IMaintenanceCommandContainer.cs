namespace Flash.Features.Business.Maintenance.Common;

/// <summary>
/// Holds the maintenance commands in progress, one per command type and key (a module name, or none).
/// </summary>
public interface IMaintenanceCommandContainer
{
    T? GetCommand<T>(string? key = null) where T : class;

    void SetCommand<T>(T command, string? key = null) where T : class;

    void AbandonCommand<T>(string? key = null) where T : class;

    /// <summary>Whether a command whose type is named <paramref name="commandName"/> is held under the key.</summary>
    bool HasCommand(string commandName, string? key = null);
}
