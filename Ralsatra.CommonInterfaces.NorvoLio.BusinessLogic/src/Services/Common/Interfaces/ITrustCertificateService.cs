/*
 * Contract for trusting a certificate given with file bytes, reporting success as a boolean.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces
{
    public interface ITrustCertificateService
    {
        Task<bool> TrustCertificate(X509Certificate2 certificate, byte[] fileData);
    }
}
