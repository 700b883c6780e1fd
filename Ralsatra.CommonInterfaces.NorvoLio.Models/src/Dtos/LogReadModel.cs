/*
 * Flat read model of one stored log entry: timestamp, level, rendered and exception messages,
 * properties kept as one string, instrument, and the client and correlation ids that link entries.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class LogReadModel
    {
        public int Id { get; set; }

        public DateTime Timestamp { get; set; }

        public string Level { get; set; }

        public string ExceptionMessage { get; set; }

        public string RenderedMessage { get; set; }

        public string Properties { get; set; }

        public string Instrument { get; set; }

        public string ClientId { get; set; }

        public string CorrelationId { get; set; }
    }
}
