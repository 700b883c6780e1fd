/*
 * Reply to setting the master address: certificate trust, master health and thumbprint, each
 * possibly absent.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos
{
    [ExcludeFromCodeCoverage]
    public class SetMasterUrlResponse
    {
        public bool? IsMasterCertificateTrusted { get; set; }
        public bool? IsMasterHealthy { get; set; }
        public string? MasterCertificateThumbprint { get; set; }
    }
}
