/*
 * Record holding how many days cached user entries are kept.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos;

[ExcludeFromCodeCoverage]
public record UsersCacheSettings
{
    public int DaysToLive { get; set; }
}
