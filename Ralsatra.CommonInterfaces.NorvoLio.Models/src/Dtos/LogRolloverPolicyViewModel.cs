/*
 * Log rollover settings: a LogRolloverPolicyFlags value choosing the policy, plus nullable limits
 * for days to live, allocated memory and removal percentages, where null means not set.
 */
using System.Diagnostics.CodeAnalysis;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Enums;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class LogRolloverPolicyViewModel
    {
        public LogRolloverPolicyFlags RolloverPolicy { get; set; }

        public int? DaysToLive { get; set; }

        public long? AllocatedMemory { get; set; }

        public decimal? PercentageOfRemoving { get; set; }

        public decimal? PercentageThresholdOfRemoving { get; set; }
    }
}
