using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;
using Ralsatra.CommonInterfaces.Common.Models.Options;

namespace Ralsatra.CommonInterfaces.Common.Helpers
{
    public class CertificateLoader : ICertificateLoader
    {
        X509Certificate2 ICertificateLoader.Load(CertificateLocation location)
        {
            return Load(location);
        }

        /// <summary>
        /// Loads a PFX (with its private key) or a PEM/DER certificate; null when the location names no readable file.
        /// </summary>
        public static X509Certificate2 Load(CertificateLocation location)
        {
            var path = FilePathResolver.ResolvePath(location?.Path);
            if (string.IsNullOrEmpty(path))
            {
                Console.WriteLine($"Certificate file '{location?.Path}' not found");
                return null;
            }

            var extension = Path.GetExtension(path).ToLowerInvariant();
            if (extension == ".pfx" || extension == ".p12")
            {
                return X509CertificateLoader.LoadPkcs12FromFile(path, location.Password, X509KeyStorageFlags.Exportable);
            }

            return X509CertificateLoader.LoadCertificateFromFile(path);
        }
    }
}
