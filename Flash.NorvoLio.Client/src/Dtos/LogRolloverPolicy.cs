using System.Diagnostics.CodeAnalysis;
using Flash.DataModel.Norvolio.Enums;

namespace Flash.NorvoLio.Client.Dtos;

[ExcludeFromCodeCoverage]
public class LogRolloverPolicy
{
    public LogRolloverPolicyFlags RolloverPolicy { get; set; }
    public int? DaysToLive { get; set; }
    public long? AllocatedMemory { get; set; }
    public decimal? PercentageOfRemoving { get; set; }
    public decimal? PercentageThresholdOfRemoving { get; set; }
}
