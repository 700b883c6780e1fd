/*
 * Payload naming the master host and its HTTP and HTTPS ports; any of them may be null.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos
{
    [ExcludeFromCodeCoverage]
    public class SetMasterUrlRequest
    {
        public int? HttpPortNumber { get; set; }
        public int? HttpsPortNumber { get; set; }
        public string? Host { get; set; }
    }
}
