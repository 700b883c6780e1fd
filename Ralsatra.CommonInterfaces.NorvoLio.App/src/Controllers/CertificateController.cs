/*
 * Serves the root CA certificate as a PEM download and offers two actions that change state:
 * resetting the master certificate for the signed-in user, and regenerating certificates.
 * HostingSettings is read once in the constructor. Loading, reset and regeneration are delegated
 * to injected services. The class derives from BaseController, not AuthorizeController, so only
 * ResetMasterCertificate carries an Authorize attribute of its own.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;
using Ralsatra.CommonInterfaces.Common.Models.Options;
using Ralsatra.CommonInterfaces.NorvoLio.App.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Certificates.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    public class CertificateController : BaseController
    {
#pragma warning disable SA1310
        /// <summary>
        /// PEM label written into the BEGIN and END lines of the exported certificate.
        /// </summary>
        private const string CERTIFICATE = "CERTIFICATE";
        /// <summary>
        /// File name offered to the client for the downloaded certificate.
        /// </summary>
        private const string NORVOLIO_CA_CRT = "NorvoLio_CA.crt";
#pragma warning restore SA1310

        private readonly IMasterService _masterService;
        private readonly ICertificateLoader _certificateLoader;
        private readonly ICertificatesService _certificatesService;
        private readonly HostingSettings _settings;

        public CertificateController(IOptions<HostingSettings> settingsAccessor, ICertificatesService certificatesService, ICertificateLoader certificateLoader, IMasterService masterService)
        {
            _masterService = masterService;
            _certificatesService = certificatesService;
            _certificateLoader = certificateLoader;
            _settings = settingsAccessor.Value;
        }

        [HttpGet("ca")]
        public IActionResult GetCAFile()
        {
            // Loads the certificate named by the RootCACertificate setting, PEM-encodes its DER
            // bytes (RawData), and turns that text into UTF-8 bytes for the response body.
            var cert = _certificateLoader.Load(_settings.RootCACertificate);
            var data = Encoding.UTF8.GetBytes(
                PemEncoding.Write(
                    CERTIFICATE,
                    cert.RawData));

            // Passing a download name makes ASP.NET Core send the body as an attachment named
            // NorvoLio_CA.crt.
            return File(data, "application/octet-stream", NORVOLIO_CA_CRT);
        }

        [Authorize]
        [RequireHttps]
        [ProducesResponseType(typeof(SetMasterUrlResponse), 200)]
        [ProducesResponseType(typeof(ApiErrorResponse), 400)]
        [ProducesResponseType(401)]
        [HttpPost("reset")]
        public async Task<ActionResult<SetMasterUrlResponse>> ResetMasterCertificate()
        {
            // The user id comes from the name-identifier claim and is null if that claim is
            // absent. The service result is returned as-is with 200.
            var response = await _masterService.Reset(User.GetCurrentUserId());

            return Ok(response);
        }

        [ExcludeFromCodeCoverage]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ApiErrorResponse), 400)]
        [HttpPost("regenerate")]
        public ActionResult RegenerateCertificate()
        {
            // Regenerate runs synchronously, so 204 with no body is sent only after it returns,
            // and any exception it throws propagates.
            _certificatesService.Regenerate();

            return NoContent();
        }
    }
}
