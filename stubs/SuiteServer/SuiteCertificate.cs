// Stands in for the outside lab data server ("Suite"): loads its TLS certificate, or makes a
// self-signed one for 127.0.0.1/localhost at first start and writes it (PFX plus a PEM .crt that
// the backend's machine can trust).
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SuiteServer;

public static class SuiteCertificate
{
    public static X509Certificate2 LoadOrCreate(string pfxPath, string? password, ILogger logger)
    {
        if (File.Exists(pfxPath))
        {
            return X509CertificateLoader.LoadPkcs12FromFile(pfxPath, password);
        }

        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=Suite stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(
            X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
            new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));

        using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
        var pfx = created.Export(X509ContentType.Pfx, password);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(pfxPath))!);
        File.WriteAllBytes(pfxPath, pfx);
        var crtPath = Path.ChangeExtension(pfxPath, ".crt");
        File.WriteAllText(crtPath, created.ExportCertificatePem());
        logger.LogInformation("Made a self-signed certificate {Pfx}; trust {Crt} on the backend's machine", pfxPath, crtPath);

        return X509CertificateLoader.LoadPkcs12(pfx, password);
    }
}
