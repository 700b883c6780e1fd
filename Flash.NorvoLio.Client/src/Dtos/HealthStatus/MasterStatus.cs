/*
 * Health entry for the master link, adding the master address.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos.HealthStatus;

[ExcludeFromCodeCoverage]
public class MasterStatus: HealthEntryBase
{
    public MasterStatusData Data { get; set; }

    /// <summary>
    /// Compares case-insensitively, so HEALTHY also counts; a null Status gives false.
    /// </summary>
    [JsonIgnore] public bool IsHealthy => string.Equals(Status, "Healthy", StringComparison.InvariantCultureIgnoreCase);
}

[ExcludeFromCodeCoverage]
public class MasterStatusData
{
    public string Master { get; set; }
}
