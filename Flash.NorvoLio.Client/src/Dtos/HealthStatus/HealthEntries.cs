/*
 * Per-check entries of a health reply; JsonProperty binds the JSON keys ApplicationDbContext and
 * IdentityServer4 to the renamed properties, and any check missing from the reply stays null.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos.HealthStatus;

[ExcludeFromCodeCoverage]
public class HealthEntries
{
    public AllocatedMemory? AllocatedMemory { get; set; }

    [JsonProperty(PropertyName = "ApplicationDbContext")]
    public HealthEntryBase? ApplicationDbContextHealth { get; set; }

    [JsonProperty(PropertyName = "IdentityServer4")]
    public HealthEntryBase? IdentityServer4Health { get; set; }

    public MasterStatus? MasterStatus { get; set; }
}
