using System.Security.Cryptography.X509Certificates;
using Ralsatra.CommonInterfaces.Common.Helpers;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Extensions
{
    public static class CertificateExtensions
    {
        public static bool ServerCertificateIsValid(this X509Certificate2 certificate)
        {
            return CertificatesHelper.ServerCertificateIsValid(certificate);
        }
    }
}
