using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Ralsatra.CommonInterfaces.Common.Models.Options;

namespace Ralsatra.CommonInterfaces.Common.Helpers
{
    public static class KestrelConfigurator
    {
        /// <summary>
        /// HTTPS on HostingSettings.Address:HttpsPort with the server certificate, plain HTTP on HttpPort when set
        /// (the CA download is served over HTTP).
        /// </summary>
        public static void SetupKestrel(KestrelServerOptions options, HostingSettings hostingSettings, bool isDevelopment,
            ClientCertificateMode clientCertificateMode)
        {
            var address = IPAddress.Parse(string.IsNullOrWhiteSpace(hostingSettings.Address) ? "127.0.0.1" : hostingSettings.Address);
            var certificate = CertificateLoader.Load(hostingSettings.ServerCertificate);
            CertificatesHelper.AddTrustedRoot(CertificateLoader.Load(hostingSettings.RootCACertificate));

            if (hostingSettings.HttpPort.HasValue)
            {
                options.Listen(address, hostingSettings.HttpPort.Value);
            }

            options.Listen(address, hostingSettings.HttpsPort, listenOptions =>
            {
                listenOptions.UseHttps(certificate, https => https.ClientCertificateMode = clientCertificateMode);
            });
        }
    }
}
