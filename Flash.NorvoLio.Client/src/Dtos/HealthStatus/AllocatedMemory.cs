/*
 * Health entry for the memory check, adding its measurements; every figure may be absent, and the
 * used fraction is a decimal while the sizes are integers.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos.HealthStatus
{
    [ExcludeFromCodeCoverage]
    public class AllocatedMemory: HealthEntryBase
    {
        public AllocatedMemoryData Data { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class AllocatedMemoryData
    {
        public decimal? FractionOfAllocatedMemoryUsed { get; set; }
        public int? AllocatedMemory { get; set; }
        public int? UsedMemory { get; set; }
    }
}
