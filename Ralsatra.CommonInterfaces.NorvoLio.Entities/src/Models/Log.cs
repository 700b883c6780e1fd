/*
 * Maps one stored log entry: time, level, rendered message, serialized properties, and the
 * instrument, client and correlation identifiers that go with it.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class Log
    {
        [Key]
        public int Id { get; set; }
        public DateTime Timestamp { get; set; }
        public string Level { get; set; }

        /// <summary>
        /// The property name differs from the stored column, so the attribute binds it to the
        /// column named Exception.
        /// </summary>
        [Column("Exception")]
        public string ExceptionMessage { get; set; }
        public string RenderedMessage { get; set; }
        public string Properties { get; set; }
        public string Instrument { get; set; }
        public string ClientId { get; set; }
        public string CorrelationId { get; set; }
    }
}
