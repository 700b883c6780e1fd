/*
 * Top-level health reply holding the overall status text, total duration and the per-check
 * entries.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos.HealthStatus
{
    [ExcludeFromCodeCoverage]
    public class HealthResponse
    {
        public HealthEntries Entries { get; set; }
        public string Status { get; set; }
        public TimeSpan TotalDuration { get; set; }
    }
}
