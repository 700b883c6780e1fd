using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.Common.Models.Options;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Certificates.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Certificates
{
    /// <summary>
    /// Writes a new root CA (HostingSettings:RootCACertificate, PEM) and a server certificate signed by it
    /// (HostingSettings:ServerCertificate, PFX with its password) for localhost, 127.0.0.1, ::1 and this
    /// machine's name. Relative paths are taken from the application folder. The server uses them from its next start.
    /// </summary>
    public class CertificatesService : ICertificatesService
    {
        private readonly HostingSettings _settings;
        private readonly ILogger<CertificatesService> _logger;

        public CertificatesService(IOptions<HostingSettings> settings, ILogger<CertificatesService> logger)
        {
            _settings = settings.Value;
            _logger = logger;
        }

        public void Regenerate()
        {
            var now = DateTimeOffset.UtcNow.AddDays(-1);

            using var caKey = RSA.Create(2048);
            var caRequest = new CertificateRequest("CN=NorvoLio CA", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            caRequest.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caRequest.PublicKey, false));
            using var ca = caRequest.CreateSelfSigned(now, now.AddYears(10));

            using var serverKey = RSA.Create(2048);
            var serverRequest = new CertificateRequest("CN=localhost", serverKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            names.AddDnsName(Environment.MachineName);
            names.AddIpAddress(IPAddress.Loopback);
            names.AddIpAddress(IPAddress.IPv6Loopback);
            serverRequest.CertificateExtensions.Add(names.Build());
            serverRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            serverRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            serverRequest.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            serverRequest.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
            var serial = RandomNumberGenerator.GetBytes(16);
            serial[0] &= 0x7F;
            using var signed = serverRequest.Create(ca, now, now.AddYears(2), serial);
            using var server = signed.CopyWithPrivateKey(serverKey);

            Write(_settings.RootCACertificate, ca);
            Write(_settings.ServerCertificate, server);
            _logger.LogInformation($"Certificates regenerated, CA thumbprint {ca.Thumbprint}; they are used from the next start");
        }

        private static void Write(CertificateLocation location, X509Certificate2 certificate)
        {
            var path = Path.IsPathRooted(location.Path) ? location.Path : Path.Combine(AppContext.BaseDirectory, location.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            var extension = Path.GetExtension(path).ToLowerInvariant();
            if (extension == ".pfx" || extension == ".p12")
            {
                File.WriteAllBytes(path, certificate.Export(X509ContentType.Pkcs12, location.Password));
            }
            else
            {
                File.WriteAllText(path, PemEncoding.WriteString("CERTIFICATE", certificate.RawData));
            }
        }
    }
}
