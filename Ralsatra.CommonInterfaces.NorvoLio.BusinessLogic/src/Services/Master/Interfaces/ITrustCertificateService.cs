/*
 * Declares updating a Linux certificate store asynchronously from a byte array, and trusting an
 * X509Certificate2 synchronously, which returns a bool.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces
{
    public interface ITrustCertificateService
    {
        Task UpdateLinuxStore(byte[] file);
        bool TrustCertificate(X509Certificate2 certificate);
    }
}
