using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos;

/// <summary>
/// The master address the server holds; Host is empty when no master is set.
/// </summary>
[ExcludeFromCodeCoverage]
public class GetMasterUrlResponse
{
    public string? Host { get; set; }
}
