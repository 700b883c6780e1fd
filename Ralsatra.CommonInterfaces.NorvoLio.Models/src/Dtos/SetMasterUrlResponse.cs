/*
 * Result of setting the master URL: whether the master certificate is trusted, whether the master
 * is healthy, and the certificate thumbprint; both flags may be null.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class SetMasterUrlResponse
    {
        public bool? IsMasterCertificateTrusted { get; set; }

        public bool? IsMasterHealthy { get; set; }

        public string MasterCertificateThumbprint { get; set; }
    }
}
