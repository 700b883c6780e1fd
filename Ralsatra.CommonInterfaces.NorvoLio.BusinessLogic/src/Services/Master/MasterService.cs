using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master
{
    /// <summary>
    /// The master NorvoLio this instance forwards to: stored in the master-* settings, its CA fetched and
    /// trusted, its health checked. An empty host makes this instance standalone.
    /// </summary>
    public class MasterService : IMasterService
    {
        private const string HOST_KEY = "master-identity-host";
        private const string HTTPS_PORT_KEY = "master-identity-https-port";
        private const string HTTP_PORT_KEY = "master-identity-http-port";
        private const string THUMBPRINT_KEY = "master-certificate-ca-thumbprint";

        private readonly IRepository _repository;
        private readonly IMasterCertificateService _masterCertificateService;
        private readonly IMasterStatusChecker _masterStatusChecker;
        private readonly ILogger<MasterService> _logger;

        public MasterService(IRepository repository, IMasterCertificateService masterCertificateService,
            IMasterStatusChecker masterStatusChecker, ILogger<MasterService> logger)
        {
            _repository = repository;
            _masterCertificateService = masterCertificateService;
            _masterStatusChecker = masterStatusChecker;
            _logger = logger;
        }

        public MasterUrlSetting Get()
        {
            var master = MasterUrlManager.Get();
            return new MasterUrlSetting
            {
                Host = master.Host,
                HttpPortNumber = master.HttpPortNumber,
                HttpsPortNumber = master.HttpsPortNumber
            };
        }

        public async Task<SetMasterUrlResponse> Set(MasterUrlSetting masterSetting, string userId)
        {
            masterSetting ??= new MasterUrlSetting();
            _logger.LogInformation($"Setting master '{masterSetting.Host}'");

            var certificate = await _masterCertificateService.LoadMasterCertificate(masterSetting);

            await SaveSetting(HOST_KEY, masterSetting.Host ?? string.Empty, userId);
            await SaveSetting(HTTPS_PORT_KEY, masterSetting.HttpsPortNumber?.ToString() ?? string.Empty, userId);
            await SaveSetting(HTTP_PORT_KEY, masterSetting.HttpPortNumber?.ToString() ?? string.Empty, userId);
            await SaveSetting(THUMBPRINT_KEY, certificate?.Thumbprint ?? string.Empty, userId);
            MasterUrlManager.Set(masterSetting, certificate?.Thumbprint);

            if (string.IsNullOrWhiteSpace(masterSetting.Host))
            {
                return new SetMasterUrlResponse();
            }

            var isHealthy = await _masterStatusChecker.IsHealthy(MasterUrlManager.Get().Url);

            return new SetMasterUrlResponse
            {
                IsMasterCertificateTrusted = certificate?.IsTrusted,
                IsMasterHealthy = isHealthy,
                MasterCertificateThumbprint = certificate?.Thumbprint
            };
        }

        public Task<SetMasterUrlResponse> Reset(string userId)
        {
            return Set(Get(), userId);
        }

        private async Task SaveSetting(string key, string value, string userId)
        {
            var setting = await _repository.GetEntity<Setting>(s => s.Key == key);
            if (setting == null)
            {
                await _repository.Add(new Setting { Key = key, Value = value }, userId);
            }
            else
            {
                setting.Value = value;
                await _repository.Update(setting, userId);
            }
        }
    }
}
