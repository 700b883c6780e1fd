namespace Ralsatra.CommonInterfaces.Common.Models.Options
{
    public class HostingSettings
    {
        public string Address { get; set; } = "127.0.0.1";

        public int? HttpPort { get; set; }

        public int HttpsPort { get; set; } = 5001;

        public CertificateLocation ServerCertificate { get; set; }

        public CertificateLocation RootCACertificate { get; set; }
    }
}
