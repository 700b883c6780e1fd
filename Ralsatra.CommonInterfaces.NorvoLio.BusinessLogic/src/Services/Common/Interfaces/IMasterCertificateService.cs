/*
 * Contract for certificate work tied to a master URL setting: reading a thumbprint as text and
 * loading the certificate into a result object, both asynchronously.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces
{
    public interface IMasterCertificateService
    {
        Task<string> GetCertificateThumbprint(MasterUrlSetting setting);
        Task<LoadCertificateResult> LoadMasterCertificate(MasterUrlSetting setting);
    }
}
