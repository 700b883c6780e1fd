/*
 * Holds the map of cycler features, keyed by name, read from an old system-features file.
 */
namespace Flash.UpdateTool.Configuration.Models;

using System.Collections.Generic;

public class CyclingFeature
{
    public IDictionary<string, TCCapabilityInfo> CyclerFeatures { get; set; }
}
