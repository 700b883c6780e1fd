/*
 * Fields shared by every health check entry: tags, description, status text and how long the check
 * took.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos.HealthStatus
{
    [ExcludeFromCodeCoverage]
    public class HealthEntryBase
    {
        public IEnumerable<string> Tags { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public TimeSpan Duration { get; set; }
    }
}
