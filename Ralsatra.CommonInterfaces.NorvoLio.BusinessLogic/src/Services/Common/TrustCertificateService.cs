/*
 * Trusts a certificate by adding it to the current user's trusted root store. Any exception is
 * logged and reported as false instead of being thrown.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common
{
    public class TrustCertificateService : ITrustCertificateService
    {
        private readonly ILogger<TrustCertificateService> _logger;

        public TrustCertificateService(ILogger<TrustCertificateService> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// This completes synchronously and wraps the outcome with Task.FromResult, so callers
        /// awaiting it get true or false rather than a store exception.
        /// </summary>
        public Task<bool> TrustCertificate(X509Certificate2 certificate, byte[] fileData)
        {
            try
            {
                AddCertToRootStore(certificate, StoreLocation.CurrentUser);

                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Failed to automatically trust CA certificate of the master server");
                return Task.FromResult(false);
            }
        }

        private static void AddCertToRootStore(X509Certificate2 cert, StoreLocation storeLocation)
        {
            // The store is opened read-write because Add needs write access, and the finally block
            // closes it even when Open or Add throws.
            X509Store store = new X509Store(StoreName.Root, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(cert);
            }
            finally
            {
                store.Close();
            }
        }
    }
}
