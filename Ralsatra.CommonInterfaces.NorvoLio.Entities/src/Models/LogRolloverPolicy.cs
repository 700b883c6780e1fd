/*
 * Audited rollover policy with an int key: a flags value selecting the policy, plus optional
 * limits by days to live, allocated memory and removal percentages.
 */
using System.Diagnostics.CodeAnalysis;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Enums;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class LogRolloverPolicy : EntityBase<int>
    {
        public LogRolloverPolicyFlags RolloverPolicy { get; set; }
        public int? DaysToLive { get; set; }
        public long? AllocatedMemory { get; set; }
        public decimal? PercentageOfRemoving { get; set; }
        public decimal? PercentageThresholdOfRemoving { get; set; }
    }
}
