/*
 * Fetches a CA certificate from a configured master host over HTTP. When loading, it also installs
 * the certificate into local trust: on Linux it copies the certificate into the system CA
 * directory and refreshes the store, and on every platform it passes the certificate to the trust
 * certificate service. LoadMasterCertificate and GetCertificateThumbprint both fetch through
 * DownloadCertificate, which builds the URL from the setting's host and optional HTTP port. An
 * empty host makes both return null, so callers can tell "no master configured" apart from
 * "download failed". The thumbprint lookup only reads the certificate and changes no store.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Helpers;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common
{
    public class MasterCertificateService : IMasterCertificateService
    {
        private readonly IFileDownloader _fileDownloader;
        private readonly ILogger<MasterCertificateService> _logger;
        private readonly ITrustCertificateService _trustCertificateService;

        public MasterCertificateService(
            IFileDownloader fileDownloader,
            ITrustCertificateService trustCertificateService,
            ILogger<MasterCertificateService> logger)
        {
            _fileDownloader = fileDownloader;
            _trustCertificateService = trustCertificateService;
            _logger = logger;
        }

        /// <summary>
        /// Returns null when no host is set. Returns an untrusted result without a thumbprint when
        /// the download yields nothing or the bytes cannot be parsed. Otherwise returns the trust
        /// service's verdict together with the certificate's thumbprint.
        /// </summary>
        public async Task<LoadCertificateResult?> LoadMasterCertificate(MasterUrlSetting setting)
        {
            if (string.IsNullOrEmpty(setting.Host))
            {
                return null;
            }

            var file = await DownloadCertificate(setting);
            if (file == null)
            {
                return new LoadCertificateResult
                {
                    IsTrusted = false
                };
            }

            // The Linux store update runs before the bytes are parsed, so the copy into the CA
            // directory happens even for bytes that the parse below then rejects.
            if (OperatingSystem.IsLinux())
            {
                _logger.LogInformation("Update linux certificate store");
                // A random GUID file name keeps concurrent calls from writing to the same
                // temporary file.
                var tempFilePath = $"/tmp/{Guid.NewGuid()}.crt";
                await File.WriteAllBytesAsync(tempFilePath, file);

                using (var process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo
                    {
                        FileName = "/bin/bash",
                        Arguments = "-c \"sudo cp " + tempFilePath +
                                    " /usr/local/share/ca-certificates/ && sudo update-ca-certificates\"",
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };

                    // Only standard output is redirected. It is read to the end before waiting for
                    // exit, so the process cannot stall on a full output pipe.
                    process.Start();
                    
                    var outputString = await process.StandardOutput.ReadToEndAsync();
                    _logger.LogInformation(outputString);

                    await process.WaitForExitAsync();
                }

                // The process has exited by this point, so the copy is complete and the temporary
                // file can be removed.
                File.Delete(tempFilePath);
            }

            X509Certificate2 downloadedCert;
            try
            {
                downloadedCert = new X509Certificate2(file);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to load a certificate from the downloaded file");

                return new LoadCertificateResult
                {
                    IsTrusted = false
                };
            }

            // Both the parsed certificate and the raw bytes are handed over; the trust service
            // alone decides whether the result counts as trusted.
            var trusted = await _trustCertificateService.TrustCertificate(downloadedCert, file);

            return new LoadCertificateResult
            {
                IsTrusted = trusted,
                Thumbprint = downloadedCert.Thumbprint
            };
        }

        /// <summary>
        /// Returns null for an empty host, an empty string when nothing was downloaded, and the
        /// certificate's thumbprint otherwise. Unlike LoadMasterCertificate, this method does not
        /// catch a parse failure, so it propagates to the caller.
        /// </summary>
        public async Task<string?> GetCertificateThumbprint(MasterUrlSetting setting)
        {
            if (string.IsNullOrEmpty(setting.Host))
            {
                return null;
            }

            var file = await DownloadCertificate(setting);
            if (file == null)
            {
                return string.Empty;
            }

            var downloadedCert = new X509Certificate2(file);

            return downloadedCert.Thumbprint;
        }

        private async Task<byte[]?> DownloadCertificate(MasterUrlSetting setting)
        {
            var baseUrl = "http://" + setting.Host;
            if (setting.HttpPortNumber.HasValue)
            {
                baseUrl = $"{baseUrl}:{setting.HttpPortNumber}";
            }

            const string route = "api/v1/certificate/ca";
            var url = UrlHelper.Combine(baseUrl, route);

            return await _fileDownloader.DownloadFile(url);
        }
    }
}
