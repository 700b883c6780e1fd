namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models
{
    public class LoadCertificateResult
    {
        public bool IsTrusted { get; set; }

        public string Thumbprint { get; set; }
    }
}
