/*
 * Declares two asynchronous operations on a master's certificate, each given a master URL setting.
 * One fetches the certificate thumbprint as a string, and the other loads the certificate into a
 * load result.
 */
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces
{
    public interface IMasterCertificateService
    {
        Task<string> GetCertificateThumbprint(MasterUrlSetting setting);

        Task<LoadCertificateResult> LoadMasterCertificate(MasterUrlSetting setting);
    }
}
