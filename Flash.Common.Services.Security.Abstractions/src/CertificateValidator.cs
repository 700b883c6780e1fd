using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Flash.Common.Services.Security.Abstractions;

/// <summary>
/// Checks a server certificate that the caller has found in its validity period.
/// </summary>
public static class CertificateValidator
{
    /// <summary>
    /// Accepts the certificate when the platform found no policy error.
    /// </summary>
    public static bool Validate(X509Certificate certificate, SslPolicyErrors sslPolicyErrors)
    {
        return certificate != null && sslPolicyErrors == SslPolicyErrors.None;
    }
}
