using System.Security.Cryptography.X509Certificates;
using Ralsatra.CommonInterfaces.Common.Models.Options;

namespace Ralsatra.CommonInterfaces.Common.Models.Interfaces
{
    public interface ICertificateLoader
    {
        X509Certificate2 Load(CertificateLocation location);
    }
}
